/*
 * Base for dialogs, which must implement OnShow, taking an untyped argument, and OnHide.
 */
using System;
using UnityEngine;

public abstract class GameDialogBase : MonoBehaviour
{
    private Action< object > _closeCallback;

    public abstract void OnShow( object arg );
    public abstract void OnHide();

    public void Show( object arg )
    {
    }

    public void Close()
    {
    }
}
