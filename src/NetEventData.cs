/*
 * Carries one server reply's type and payload back to a waiting coroutine.
 */
using System;

public class NetEventData
{
    public MSG_TYPE Type;
    public object Message;
}
