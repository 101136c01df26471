using System;
using System.Windows.Controls;
using System.Threading;
using System.Windows;

namespace IBook
{
    public static class MethodCall
    {
        /// <summary>
        /// Callback delivery goes through a static event that is wired once in the static
        /// constructor.
        /// </summary>
        private delegate void ComplateCallBack(object result);

        private static event ComplateCallBack OnComplate;

        private static Action<object> _callBack;

        static MethodCall()
        {
            OnComplate += obj =>
            {
                // Results are marshalled to the UI thread so the callback can touch controls.
                Deployment.Current.Dispatcher.BeginInvoke(new Action(() => _callBack.Invoke(obj)));
            };
        }

        public static void Invoke(Func<object> action, Action<object> callback)
        {
            // The callback is stored in one shared field, so a second Invoke before the first
            // finishes sends both results to the later callback.
            _callBack = callback;
            ThreadStart d = delegate
            {
                // An exception from the action escapes on a worker thread and the callback is
                // never called.
                OnComplate(action());
            };
            new Thread(d).Start();
        }
    }
}
