/*
 * Describes where a dragged step would drop: a drop action plus the step view and view model it
 * targets. Shared static targets exist for the None, First, Last and Left actions, and these have
 * no target.
 */
using MethodEditorGUI.ViewModels;
using MethodEditorGUI.Views.UserControls;

namespace MethodEditorGUI.Views
{
    public class DropActionTarget
    {
        public DropAction DropAction { get; set; }
        public StepViewBase TargetView { get; set; }
        public StepViewModel TargetViewModel { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as DropActionTarget;
            if (other == null) return false;
            // The view is ignored and the view model is compared by reference, so two targets with
            // the same action on the same step model are equal.
            return DropAction == other.DropAction && TargetViewModel == other.TargetViewModel;
        }

        public override int GetHashCode()
        {
            return this.DropAction.GetHashCode() + (this.TargetViewModel?.GetHashCode() ?? 0);
        }

        public static DropActionTarget None { get; }
        public static DropActionTarget First { get; }
        public static DropActionTarget Last { get; }
        public static DropActionTarget Left { get; }

        static DropActionTarget()
        {
            None = new DropActionTarget() { DropAction = DropAction.None };
            First = new DropActionTarget() { DropAction = DropAction.First };
            Last = new DropActionTarget() { DropAction = DropAction.Last };
            Left = new DropActionTarget() { DropAction = DropAction.Left };
        }
    }
}
