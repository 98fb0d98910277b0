/*
 * Exposes one shared EventDispatcher through static methods, so any code can subscribe,
 * unsubscribe or raise events typed by their class without holding a dispatcher of its own.
 */
using System;

public static class GameEvents
{
    #region Static Fields
    private static EventDispatcher _dispatcher = new EventDispatcher();
    #endregion

    #region Static Methods
    public static void Subscribe<T>(Action<T> callback) where T : class
    {
        _dispatcher.Subscribe<T>(callback);
    }

    public static void Unsubscribe<T>(Action<T> callback) where T : class
    {
        _dispatcher.Unsubscribe<T>(callback);
    }

    public static void Invoke<T>(T evt) where T : class
    {
        _dispatcher.Invoke<T>(evt);
    }
    #endregion
}
