/*
 * Extension methods that read a dialog answer as yes, no or cancel: a bool? maps true, false and
 * null to those three, while a plain bool has only yes (true) and no (false).
 */
namespace DaltaFen.Foundation.Presentation.WinForms
{
    public static class MessageBoxReplyHeler
    {
        public static bool AndAnswerIsYes(this bool? answer)
        {
            return answer == true;
        }

        public static bool AndAnswerIsYes(this bool answer)
        {
            return answer;
        }

        /// <summary>
        /// For a plain bool, false counts as cancelled, so this gives the same result as IsNo and
        /// AndAnswerIsNo.
        /// </summary>
        public static bool IsCancelled(this bool answer)
        {
            return !answer;
        }

        public static bool AndAnswerIsNo(this bool? answer)
        {
            return answer == false;
        }

        public static bool AndAnswerIsNo(this bool answer)
        {
            return !answer;
        }

        public static bool AndAnswerIsCancel(this bool? answer)
        {
            // Null is the only value read as cancel.
            return answer == null;
        }

        public static bool IsYes(this bool? answer)
        {
            return answer == true;
        }

        public static bool IsYes(this bool answer)
        {
            return answer;
        }

        public static bool IsNo(this bool? answer)
        {
            return answer == false;
        }

        public static bool IsNo(this bool answer)
        {
            return !answer;
        }

        public static bool IsCancel(this bool? answer)
        {
            return answer == null;
        }
    }
}
