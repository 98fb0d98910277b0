// The start: the Unity player's part. Prints the popups the PopupManager shows, bottom to top, and
// how many requests wait in its queue.
using System.Collections;
using System.IO;
using System.Reflection;
using IXBERO.Core;

namespace Player
{
    public static class PopupPrinter
    {
        public static void Print(TextWriter output)
        {
            PopupManager manager = SingletonMonobehaviour<PopupManager>.InstanceIfAvailable;
            if (manager == null)
            {
                return;
            }

            IList shown = Field(manager, "_shown") as IList;
            if (shown != null)
            {
                foreach (object popup in shown)
                {
                    object state = Field(popup, "State");
                    output.WriteLine("popup " + (state != null ? state.GetType().Name : "?"));
                }
            }

            IList queue = Field(manager, "_queue") as IList;
            if (queue != null && queue.Count > 0)
            {
                output.WriteLine("queued " + queue.Count);
            }
        }

        /// <summary>
        /// The manager keeps its stack and queue private; the player reads them as a debugger would.
        /// </summary>
        private static object Field(object target, string name)
        {
            FieldInfo field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return field != null ? field.GetValue(target) : null;
        }
    }
}
