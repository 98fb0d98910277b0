/*
 * Carries which popup type to show, whether to enqueue it, and an overridable IsValid that
 * defaults to true.
 */
using System;

public abstract class PopupRequest {
  protected PopupRequest(Type popupType, bool enqueue) {
    PopupType = popupType;
    Enqueue = enqueue;
  }
  public virtual bool IsValid {
    get {
      return true;
    }
  }
  public Type PopupType { get; private set; }
  public bool Enqueue { get; private set; }
}
