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
        /// constructor. Each call hands on its own callback.
        /// </summary>
        private delegate void ComplateCallBack(object result, Action<object> callBack);

        private static event ComplateCallBack OnComplate;

        static MethodCall()
        {
            OnComplate += (obj, callBack) =>
            {
                // Results are marshalled to the UI thread so the callback can touch controls.
                Deployment.Current.Dispatcher.BeginInvoke(new Action(() => callBack.Invoke(obj)));
            };
        }

        public static void Invoke(Func<object> action, Action<object> callback)
        {
            ThreadStart d = delegate
            {
                // An exception from the action is handed to the callback as its result.
                object result;
                try
                {
                    result = action();
                }
                catch (Exception ex)
                {
                    result = ex;
                }
                OnComplate(result, callback);
            };
            new Thread(d).Start();
        }
    }
}
