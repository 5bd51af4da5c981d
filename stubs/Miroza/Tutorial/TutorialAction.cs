// Working replacement of the maker's TutorialAction (Miroza.Tutorial): a tutorial step that shows or does something
// until the next event of the tutorial ends; part of the replacement of the Miroza framework, written from the game's callers.
namespace Miroza.Tutorial
{
    public class TutorialAction
    {
        /// <summary>Runs when the tutorial reaches the action.</summary>
        protected virtual void Init()
        {
        }

        /// <summary>Runs when the event after the action ends, or the tutorial stops: undo what Init showed.</summary>
        protected virtual void Cancel()
        {
        }

        protected static void Destroy(UnityEngine.Object obj)
        {
            UnityEngine.Object.Destroy(obj);
        }

        internal void Begin()
        {
            Init();
        }

        internal void End()
        {
            Cancel();
        }
    }
}
