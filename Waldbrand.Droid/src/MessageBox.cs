using System;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;

namespace Waldbrand
{
    /// <summary>
    /// Modal alert whose result is kept per call. The positive and the negative button are wired
    /// up (an empty label shows no button), and the dialog is not cancelable.
    /// </summary>
    public class MessageBox
    {
        public enum MessageBoxResult
        {
            Positive,
            Negative,
            Ignore,
            Cancel,
            Closed
        }
        public static async Task<MessageBoxResult> Show(Context context, string title, string message, string positiveMessage, string negativeMessage)
        {
            var yesNoDialogResult = MessageBoxResult.Closed;
            var builder = new AlertDialog.Builder(context)
                .SetTitle(title)
                .SetMessage(message)
                .SetCancelable(false)
                .SetIcon(Android.Resource.Drawable.IcDialogAlert);

            // AutoReset handle released only by a button, so the awaiting task waits until that
            // tap.
            using var waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

            builder.SetPositiveButton(positiveMessage, (senderAlert, args) =>
            {
                yesNoDialogResult = MessageBoxResult.Positive;
                waitHandle.Set();
            });

            builder.SetNegativeButton(negativeMessage, (senderAlert, args) =>
            {
                yesNoDialogResult = MessageBoxResult.Negative;
                waitHandle.Set();
            });

            builder.Show();

            // Waiting on a pool thread keeps the UI thread free to draw the dialog and handle the
            // tap.
            await Task.Run(() => {
                return waitHandle.WaitOne();
            });

            return yesNoDialogResult;
        }
    }
}
