/*
 * Base component whose virtual Event receives typed messages; the default ignores them.
 */
using UnityEngine;

public class MonoBehaviour_Event : MonoBehaviour {
	public virtual void Event(MSG_TYPE _msg_type, object _msg) {}
}
