namespace MethodEditorGUI.Views
{
    /// <summary>
    /// Where a dragged step goes: after the target, as the target's first child, first or last in the
    /// method, or one level out (Left).
    /// </summary>
    public enum DropAction
    {
        None,
        After,
        Inside,
        First,
        Last,
        Left,
    }

    /// <summary>
    /// The step drag of MethodEditorUserControl: Idle, MouseDown on a handle, Dragging past the drag distance.
    /// </summary>
    public enum DragDropState
    {
        Idle,
        MouseDown,
        Dragging,
    }
}
