/*
 * Abstract MonoBehaviour contract for subclasses to fill in: binding and unbinding, updating the
 * view from a flag, autofocus, and close and about-page events.
 */
using UnityEngine;
using System;

public abstract class ISampleAppUIEventHandler : MonoBehaviour {

    #region PUBLIC_METHODS

    public abstract void Bind();
    public abstract void UnBind();
    public abstract void UpdateView(bool tf);
    public abstract void TriggerAutoFocus();

    #endregion // PUBLIC_METHODS

	#region EVENTS

    public abstract event Action CloseView;
    public abstract event Action GoToAboutPage;

    #endregion // EVENTS
}
