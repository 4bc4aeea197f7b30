using System;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;

namespace Waldbrand
{
    /// <summary>
    /// Modal alert whose result is kept in a static field shared by all calls. Only the positive
    /// button is wired up, and the dialog is not cancelable.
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
        private static MessageBoxResult yesNoDialogResult;

        public static async Task<MessageBoxResult> Show(Context context, string title, string message, string positiveMessage, string negativeMessage)
        {
            yesNoDialogResult = MessageBoxResult.Closed;
            var builder = new AlertDialog.Builder(context)
                .SetTitle(title)
                .SetMessage(message)
                .SetCancelable(false)
                .SetIcon(Android.Resource.Drawable.IcDialogAlert);

            // AutoReset handle released only by the positive button, so the awaiting task waits
            // until that tap.
            var waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

            builder.SetPositiveButton(positiveMessage, (senderAlert, args) =>
            {
                yesNoDialogResult = MessageBoxResult.Positive;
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
