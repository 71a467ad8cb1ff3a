/*
 * Implements dragging of method steps. A press on a step's handle records the source step. Moving
 * past the system drag distance starts a captured drag. Releasing the button passes the source,
 * the target and the copy-or-move choice to the view model's Drop. While dragging, the pointer's Y
 * in StepsCanvas coordinates picks a zone: above the header does nothing, over the header scrolls
 * up, below the list scrolls down, and in between a hit test finds the step under the pointer. The
 * view model computes and vets targets; this control only draws them. A window-wide key handler
 * tracks Ctrl and Esc.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using MethodEditorGUI.ViewModels;
using MethodEditorGUI.Views.UserControls;
namespace MethodEditorGUI.Views;
public partial class MethodEditorUserControl : UserControl {
    readonly ILogger _logger = LoggerManager.GetLogger();
    /// <summary>
    /// The highlighted target, and also what a button release passes to Drop, so it must be None
    /// whenever no valid drop exists.
    /// </summary>
    DropActionTarget _dropActionTarget = DropActionTarget.None;
    const double COMPOSITE_STEP_INDENT = 40;
    /// <summary>
    /// Auto-scroll moves 20 units every 50 ms, which is 400 units per second while the pointer
    /// stays in a scroll zone.
    /// </summary>
    const double STEP_HEIGHT = 47;
    const int SCROLL_STEP_SIZE = 20;
    const int SCROLL_STEP_INTERVAL_MILLISECONDS = 50;
    /// <summary>
    /// Set on mouse down and cleared by ResetDrag, so both are null whenever the state is Idle.
    /// </summary>
    StepViewBase _sourceView;
    StepViewModel _sourceViewModel;
    Point _startPoint;
    /// <summary>
    /// True makes a drop a copy, false a move.
    /// </summary>
    bool _controlKeyDown;
    /// <summary>
    /// Non-null only while auto-scrolling.
    /// </summary>
    DispatcherTimer _timer;
    Object _lockObject = new object();
    Window _keyWindow;
    MouseEventArgs _lastMouseMoveEventArgs; // The last mouse move event args. This is needed to handle a control key change event.
    DragDropState _dragDropState;
    /// <summary>
    /// Idle, then MouseDown on a handle press, then Dragging past the drag distance, then back to
    /// Idle on release, Esc or a new press.
    /// </summary>
    DragDropState DragDropState 
    {
        get => _dragDropState;
        set
        {
            if (_dragDropState != value)
            {
                _dragDropState = value;
            }
        }
    }

    #region Constructor

    public MethodEditorUserControl() {
        InitializeComponent();
        DragDropState = DragDropState.Idle;
        Loaded += MethodEditorUserControl_Loaded;
        // Handlers on the hosting window with handledEventsToo true, so Ctrl and Esc are seen
        // even when another element already handled the key.
        Unloaded += MethodEditorUserControl_Unloaded;
    }

    private void MethodEditorUserControl_Unloaded(object sender, RoutedEventArgs e) {
        _keyWindow?.RemoveHandler(Keyboard.KeyDownEvent, new KeyEventHandler(HandleKeyChange));
        _keyWindow?.RemoveHandler(Keyboard.KeyUpEvent, new KeyEventHandler(HandleKeyChange));
        _keyWindow = null;
    }

    private void MethodEditorUserControl_Loaded(object sender, RoutedEventArgs e) {
        _keyWindow = Window.GetWindow(this);
        _keyWindow?.AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler(HandleKeyChange), true);
        _keyWindow?.AddHandler(Keyboard.KeyUpEvent, new KeyEventHandler(HandleKeyChange), true);
        PreviewMouseLeftButtonDown += HandlePreviewMouseLeftButtonDown;
        PreviewMouseMove += HandlePreviewMouseMove;
        PreviewMouseLeftButtonUp += HandlePreviewMouseLeftButtonUp;
    }

    /// <summary>
    /// Direct cast: a DataContext of another type throws InvalidCastException.
    /// </summary>
    private MethodEditorUserControlViewModel MethodEditorViewModel => (MethodEditorUserControlViewModel)DataContext;

    #endregion

    #region Drag Handlers

    /// <summary>
    /// Climbs from stepView through its enclosing step views and returns the first whose
    /// DataContext is stepViewModel by reference, or null; this maps a view-model target back to
    /// the visible step holding it.
    /// </summary>
    private StepViewBase GetStepViewWithStepViewModel(StepViewBase stepView, StepViewModel stepViewModel) {
        while (stepView != null)
        {
            if (stepView.DataContext == stepViewModel)
                return stepView;
            stepView = GetStepViewBase(VisualTreeHelper.GetParent(stepView));
        }
        return null;
    }

    /// <summary>
    /// Returns the element itself or its nearest visual ancestor that is a StepViewBase, or null
    /// when there is none or the input is null.
    /// </summary>
    private StepViewBase GetStepViewBase(DependencyObject dependencyObject) {
        while (dependencyObject != null) {
            if (dependencyObject is StepViewBase stepViewBase) return stepViewBase;
            dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
        }
        return null;
    }

    private StepHandleView GetStepHandleView(DependencyObject dependencyObject) {
        while (dependencyObject != null) {
            if (dependencyObject is StepHandleView stepHandleView) return stepHandleView;
            dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
        }
        return null;
    }

    private Point GetStepCanvasTopLeft(StepViewBase stepViewBase) {
        return stepViewBase.TranslatePoint(new Point(0, 0), StepsCanvas);
    }

    /// <summary>
    /// A potential drag begins only when the press lands inside a step's handle; presses elsewhere
    /// pass through unhandled.
    /// </summary>
    private void HandlePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
        ExceptionHandler.ExecuteLogAndDisplayException(() => {
            // A drag left over, for example one whose release was never seen, is cleared before a
            // new one starts.
            if (DragDropState != DragDropState.Idle) {
                ResetDrag();
            }
            var handle=GetStepHandleView(e.OriginalSource as DependencyObject);
            if (handle == null) return;
            var sourceView = GetStepViewBase(handle);
            if (sourceView != null) {
                DragDropState = DragDropState.MouseDown;
                _startPoint = e.GetPosition(StepsCanvas);
                _sourceView = sourceView;
                _sourceViewModel = _sourceView.GetViewModel();
                _dropActionTarget = DropActionTarget.None;
                // The state is already MouseDown and the source is set, so the Move or Copy label
                // appears at the pointer at once, before any movement.
                UpdateDragText();
                SetDragShapePosition(e);
                Focus();
                // Marking the Preview press handled keeps it from reaching the step's own
                // handlers.
                e.Handled = true;
            }
        }, _logger);
    }
    
    private void HandlePreviewMouseMove(object sender, MouseEventArgs e) {
        ExceptionHandler.ExecuteLogAndDisplayException(() => {
            if (DragDropState== DragDropState.Idle) return;
            if (DragDropState == DragDropState.MouseDown) {
                // For example, with a minimum horizontal distance of 4, a move from X 100 to 105
                // starts the drag and a move to 103 does not.
                if (Math.Abs(e.GetPosition(StepsCanvas).X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(e.GetPosition(StepsCanvas).Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance) {
                    DragDropState = DragDropState.Dragging;
                    UIHelpers.ChangeCursor(Cursors.Hand);
                    // Capture keeps move and release events arriving after the pointer leaves the
                    // control.
                    CaptureMouse();
                }
            }
            // Not an else: the move that starts the drag also sets the first target and the label
            // position.
            if (DragDropState == DragDropState.Dragging) {
                _lastMouseMoveEventArgs = e; // Need this for control key changes.
                UpdateDropActionTarget(e);
                SetDragShapePosition(e);
            }
        }, _logger);
    }

    private void UpdateDropActionTarget(MouseEventArgs e) {
        if (DragDropState == DragDropState.Idle) return;
        ExceptionHandler.ExecuteAndIgnoreAllExceptions(() => {
            DropActionTarget dropActionTarget = DropActionTarget.None;
            var mousePosition = e.GetPosition(StepsCanvas); // Translated into Steps Canvas coordinates
            // Example: with a header 20 high, Y = -25 is above the header and does nothing, while
            // Y = -10 is over the header and scrolls up.
            if (mousePosition.Y < -StepsHeader.ActualHeight) {
                StopScrolling();
                dropActionTarget = DropActionTarget.None;
            } else if (mousePosition.Y < 0) {
                StartScrolling(true /* up */);
                // First is offered only once the list is already at its top.
                dropActionTarget = TrySetDropActionFirst();
            } else if (StepsScrollViewer.ScrollableHeight > 0 ? mousePosition.Y > StepsScrollViewer.ActualHeight : mousePosition.Y > StepsScrollViewer.ExtentHeight) {
                StartScrolling(false /* down */);
                dropActionTarget = TrySetDropActionLast();
            }
            else {
                StopScrolling();
                var centerPosition = e.GetPosition(StepsScrollViewer); // Translated into Steps ScrollViewer coordinates
                // The hit test uses ScrollViewer coordinates, so it finds whatever step is visible
                // at the pointer after scrolling.
                var hitTestResult = VisualTreeHelper.HitTest(StepsScrollViewer, centerPosition);
                StepViewBase overStepViewBase = GetStepViewBase(hitTestResult?.VisualHit);
                string overStepViewBaseTypeName = overStepViewBase == null ? "Null" : overStepViewBase.GetType().Name;
                if (overStepViewBase == null) {
                    var topLeft = _sourceView.TranslatePoint(new Point(0, 0), StepsCanvas);
                    // Over empty space, Left needs the pointer left of the source's own row and
                    // CanDragLeft: a source at (45, 100) accepts X 20, Y 120, since 100 < 120 <
                    // 147.
                    if (centerPosition.X < topLeft.X && centerPosition.Y > topLeft.Y && centerPosition.Y < topLeft.Y + STEP_HEIGHT &&_sourceViewModel.CanDragLeft()) {
                        dropActionTarget = DropActionTarget.Left;
                    } else {
                        dropActionTarget = DropActionTarget.None;
                    }
                } else if (overStepViewBase == _sourceView) {
                    dropActionTarget = DropActionTarget.None;
                } else if (overStepViewBase == _dropActionTarget.TargetView) {
                    // Still over the current target's view, the stored target is kept without
                    // asking the view model again.
                    dropActionTarget = _dropActionTarget;
                } else {
                    StepViewModel targetViewModel = overStepViewBase.GetViewModel();
                    dropActionTarget = MethodEditorViewModel.ComputeDropActionTarget(_sourceViewModel, targetViewModel);
                    // If no enclosing view holds TargetViewModel, TargetView becomes null and
                    // UpdateSelection hides the highlight.
                    if (dropActionTarget.DropAction == DropAction.After || dropActionTarget.DropAction == DropAction.Inside) {
                        // The target view base will likely be set to a sub-step of the one we're hovering over. Set it to the one we're hovering over for after and inside.
                        dropActionTarget.TargetView = GetStepViewWithStepViewModel(overStepViewBase, dropActionTarget.TargetViewModel);
                    }
                }
            }
            // The answer depends on Ctrl, which is why HandleKeyChange reruns this method.
            if (!dropActionTarget.Equals(DropActionTarget.None) && !MethodEditorViewModel.WillDropChangeMethod(_sourceViewModel, dropActionTarget.TargetViewModel, dropActionTarget.DropAction, _controlKeyDown)) 
            {
                dropActionTarget = DropActionTarget.None; // If the drag and drop won't move any steps, then don't show it.
            }
            if (!dropActionTarget.Equals(_dropActionTarget)) {
                _dropActionTarget = dropActionTarget;
                UpdateSelection();
                string targetViewModelTypeName = _dropActionTarget.TargetViewModel == null ? "null" : _dropActionTarget.TargetViewModel.GetType().Name;
            }
        }, logIgnoredException: true);
    }

    private void HandlePreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
        ExceptionHandler.ExecuteLogAndDisplayException(() => {
            StopScrolling();
            if (DragDropState != DragDropState.Idle) {
                // A press that never passed the threshold just resets; only a Dragging state with
                // a real action drops.
                if (DragDropState == DragDropState.Dragging && !_dropActionTarget.DropAction.Equals(DropAction.None))
                {
                    MethodEditorViewModel.Drop(_sourceViewModel, _dropActionTarget.TargetViewModel, _dropActionTarget.DropAction, _controlKeyDown);
                }
                DragDropState = DragDropState.Idle;
                ResetDrag();
            }
        }, _logger);
    }

    /// <summary>
    /// Offered only when MustBeInProcess is false and the list is scrolled fully up; Last likewise
    /// needs the list at its end, which includes a list too short to scroll.
    /// </summary>
    private DropActionTarget TrySetDropActionFirst() {
        if (_sourceViewModel!=null && !_sourceViewModel.MustBeInProcess() && !CanScrollUp()) return DropActionTarget.First;
        return DropActionTarget.None;
    }

    private DropActionTarget TrySetDropActionLast() {
        if (_sourceViewModel != null && !_sourceViewModel.MustBeInProcess() && !CanScrollDown()) return DropActionTarget.Last;
        return DropActionTarget.None;
    }

    /// <summary>
    /// Clears the target before UpdateSelection and the state before UpdateDragText, so both hide
    /// their shapes; Mouse.Capture(null) releases the drag capture.
    /// </summary>
    private void ResetDrag() {
        DragDropState = DragDropState.Idle;
        _sourceView = null;
        _sourceViewModel = null;
        _dropActionTarget = DropActionTarget.None;
        Mouse.Capture(null);
        UIHelpers.RestoreCursor();
        UpdateSelection();
        UpdateDragText();
    }

    /// <summary>
    /// Draws the 6-high bar for First, Last, After and Inside, or DragLeftShape at the source's
    /// top-left for Left; None or a missing target view hides both.
    /// </summary>
    private void UpdateSelection() {
        StepViewBase stepViewBase = _dropActionTarget.TargetView;
        if (_dropActionTarget.DropAction == DropAction.None) {
            SelectionRectangle.Visibility = Visibility.Collapsed;

            DragLeftShape.Visibility = Visibility.Collapsed;
        }
        else if (_dropActionTarget.DropAction == DropAction.Left) {
            var position = _sourceView.TranslatePoint(new Point(0, 0), StepsCanvas);
            Canvas.SetLeft(DragLeftShape, position.X);
            Canvas.SetTop(DragLeftShape, position.Y);
            SelectionRectangle.Visibility = Visibility.Collapsed;
            DragLeftShape.Visibility = Visibility.Visible;
        } else if (_dropActionTarget.DropAction == DropAction.First) {
            SelectionRectangle.Width = Steps.ActualWidth;
            Point position = new Point(0, 0);
            Canvas.SetLeft(SelectionRectangle, position.X + 5);
            Canvas.SetTop(SelectionRectangle, position.Y + 2);
            SelectionRectangle.Visibility = Visibility.Visible;
            DragLeftShape.Visibility = Visibility.Collapsed;
        } else if (_dropActionTarget.DropAction == DropAction.Last) {
            SelectionRectangle.Width = Steps.ActualWidth;
            // The bar sits at the same bottom edge the scroll-down zone uses, e.g. Y = 300 for 300
            // units of steps and no scrollbar.
            double height = StepsScrollViewer.ScrollableHeight > 0 ? StepsScrollViewer.ActualHeight : StepsScrollViewer.ExtentHeight;
            Point position = new Point(0, height);
            Canvas.SetLeft(SelectionRectangle, position.X + 5);
            Canvas.SetTop(SelectionRectangle, position.Y);
            SelectionRectangle.Visibility = Visibility.Visible;
            DragLeftShape.Visibility = Visibility.Collapsed;
        }
        else if (stepViewBase == null) {
            SelectionRectangle.Visibility = Visibility.Collapsed;
            DragLeftShape.Visibility = Visibility.Collapsed;
        }
        else {
            var position = GetStepCanvasTopLeft(stepViewBase);
            if (_dropActionTarget.DropAction == DropAction.After) {
                SelectionRectangle.Width = stepViewBase.ActualWidth;
                Canvas.SetLeft(SelectionRectangle, position.X);
                // Raising the 6-high bar by 3 makes it straddle the boundary: a step from Y 200 to
                // 247 gets a bar from 244 to 250.
                Canvas.SetTop(SelectionRectangle, position.Y + stepViewBase.ActualHeight - 3);
                

            } else if (_dropActionTarget.DropAction == DropAction.Inside) {
                // A target at (0, 200) that is 600 wide gets a bar 560 wide at (40, 247).
                SelectionRectangle.Width = stepViewBase.ActualWidth - COMPOSITE_STEP_INDENT;
                Canvas.SetLeft(SelectionRectangle, position.X + COMPOSITE_STEP_INDENT);
                Canvas.SetTop(SelectionRectangle, position.Y + STEP_HEIGHT); // STEP_HEIGHT is the height of a step measured when the step is isolated.
            }
            SelectionRectangle.Visibility = Visibility.Visible;
            DragLeftShape.Visibility = Visibility.Collapsed;
        }
    }

    private void UpdateDragText()
    {
        ExceptionHandler.ExecuteAndIgnoreAllExceptions(() =>
        {
            // The label shows only while a drag is pending or active.
            if (DragDropState == DragDropState.Idle || _sourceViewModel == null) {
                DragText.Text = "";
                DragShape.Visibility = Visibility.Collapsed;
            } else {
                string action = _controlKeyDown ? "Copy" : "Move";
                DragText.Text = action + " " + _sourceViewModel.DisplayName;
                DragShape.Visibility = Visibility.Visible;
            }
        }, logIgnoredException: true);
    }

    private void SetDragShapePosition(MouseEventArgs e) {
        var position = e.GetPosition(StepsCanvas);
        Canvas.SetLeft(DragShape, position.X);
        // Puts the label's bottom-left corner at the pointer.
        Canvas.SetTop(DragShape, position.Y- DragShape.ActualHeight);
    }

    private bool CanScrollUp() => StepsScrollViewer.VerticalOffset > 0;
    private bool CanScrollDown() => StepsScrollViewer.ScrollableHeight > 0 && StepsScrollViewer.VerticalOffset < StepsScrollViewer.ScrollableHeight;

    /// <summary>
    /// Starts a DispatcherTimer only if none runs, even one going the other way, and the list can
    /// scroll this way.
    /// </summary>
    private void StartScrolling(bool up) {
        Func<bool> canScroll = up ? CanScrollUp : CanScrollDown;
        // Up subtracts 20 from the offset per tick and down adds 20.
        int directionFactor = up ? 1 : -1;
        lock (_lockObject) {
            if (_timer == null && canScroll.Invoke())
            {
                // With the stored target cleared, a release during auto-scroll drops nothing
                // unless a later move or the end of scrolling sets a new target.
                _dropActionTarget = DropActionTarget.None;
                UpdateSelection();
                _timer = new DispatcherTimer();
                _timer.Interval = new TimeSpan(0, 0, 0, 0, SCROLL_STEP_INTERVAL_MILLISECONDS);
                _timer.Tick += (sender2, e2) =>
                {
                    ExceptionHandler.ExecuteLogAndDisplayException(() => {
                        // Each tick rechecks the limit, so the timer stops itself at the top or
                        // bottom.
                        if (canScroll.Invoke()) {
                            double small = Math.Min(StepsScrollViewer.VerticalOffset, SCROLL_STEP_SIZE);
                            StepsScrollViewer.ScrollToVerticalOffset(StepsScrollViewer.VerticalOffset - directionFactor * SCROLL_STEP_SIZE);
                        }
                        else {
                            StopScrolling();
                            if (_lastMouseMoveEventArgs != null) {
                                UpdateDropActionTarget(_lastMouseMoveEventArgs);
                            }
                        }
                    }, _logger);
                };
                _timer.Start();
            }
        }
    }

    private void StopScrolling() {
        lock (_lockObject) {
            if (_timer != null) {
                _timer.Stop();
                _timer = null;
            }
        }
    }

    private void HandleKeyChange(object sender, KeyEventArgs e) {
        if (IsControlKey(e.Key) && e.IsDown != _controlKeyDown) { // Only handle when the control key state has changed, to avoid constantly redrawing with a key pressed and held.
            _controlKeyDown = e.IsDown;
            UpdateDragText();
            // The last move is replayed so the target is rechecked for the new copy or move
            // choice.
            if (DragDropState == DragDropState.Dragging && _lastMouseMoveEventArgs != null) {
                UpdateDropActionTarget(_lastMouseMoveEventArgs); // Update which method is being dragged over and the selection shading, in case this results in a change of the method that will be modified.
            }
        } else if (e.Key == Key.Escape) // Needed to be able to cancel a drag by pressing Esc
        {
            // Esc, on press or release, cancels any drag without dropping.
            StopScrolling();
            ResetDrag();
        }
    }

    private bool IsControlKey(Key key) => key == Key.LeftCtrl || key == Key.RightCtrl;

    #endregion

    /// <summary>
    /// Wired from the XAML KeyUp; forwards every key release with the current DataContext.
    /// </summary>
    private void Handle_KeyUp(object sender, KeyEventArgs e)
    {
        UIHelpers.MarkTextChangedOnKeyUp(DataContext, e);
    }
}
