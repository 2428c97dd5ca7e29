using Microsoft.Xna.Framework.GamerServices;
using System.Threading.Tasks;

namespace StandbySettings.Util {
    public static class MessageBoxExtensions {
        /// <summary>
        /// Shows a message box with this title and completes with the index of the button the user
        /// chose, or null when the box was dismissed.
        /// </summary>
        public static Task<int?> ShowMessageBoxAsync(this string title, string message, string[] buttons, MessageBoxIcon icon) {
            TaskCompletionSource<int?> completion = new TaskCompletionSource<int?>();
            Guide.BeginShowMessageBox(title, message, buttons, 0, icon, result => completion.SetResult(Guide.EndShowMessageBox(result)), null);
            return completion.Task;
        }
    }
}
