/*
 * Builds WPF TreeViewItem nodes in code. Each node gets an icon-and-label header, a tooltip,
 * handlers for selection and lost focus, and a context menu whose Before, After and Delete entries
 * call handlers supplied by the caller. Node names and menu item names are made safe as
 * identifiers, so handlers can tell which node raised them. TameID produces such names from GUIDs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Taldarix.Common
{
    public class TreeViewHelper
    {
        /// <summary>
        /// WPF element names may not contain hyphens or start with a digit, so hyphens become
        /// underscores and "ID" is put in front; for example 0f8fad5b-d9cb-469f-a165-70867728950e
        /// becomes ID0f8fad5b_d9cb_469f_a165_70867728950e.
        /// </summary>
        public static string TameID(Guid guid)
        {
            return "ID" + guid.ToString().Replace("-", "_");
        }
        /// --------------------------------------------------------------------------------
        /// <summary>
        /// create a treeview item
        /// </summary>
        /// <param name="nodeName"></param>
        /// <param name="headerText"></param>
        /// <param name="imagePath"></param>
        /// <param name="callBack"></param>
        /// <returns></returns>
        /// --------------------------------------------------------------------------------
        public static TreeViewItem CreateTreeViewItem(string nodeName, string headerText, string toolTipText, string imagePath,
                                            RoutedEventHandler callBack, RoutedEventHandler lostFocusCallBack,
                                            RoutedEventHandler beforeHandler, RoutedEventHandler afterHandler, RoutedEventHandler deleteHandler)
        {
            // The item is created outside the try, so a partly built item is still returned if a
            // later step fails; the method never returns null.
            TreeViewItem localTreeViewItemField = new TreeViewItem();

            try
            {
                StackPanel stackPanelObj = new StackPanel();
                Label myLabel = new Label();
                System.Windows.Controls.Image myIcon = new System.Windows.Controls.Image();

                stackPanelObj.Orientation = Orientation.Horizontal;

                // The Image element is added to the header even without a path; such nodes simply
                // have an image with no source next to the label.
                if (imagePath != null && imagePath != string.Empty)
                {
                    // imagePath is read as a relative URI; an absolute path makes the Uri
                    // constructor throw, and that exception lands in the catch below.
                    System.Uri tempUri = new System.Uri(imagePath, UriKind.Relative);
                    BitmapImage tempImgSrc = new BitmapImage();   //BitmapImage is a WPF class defined in System.Windows.Media.Imaging Namespace.
                    tempImgSrc.BeginInit();         // Initializes tempImgSrc for use on XAML,either declaratively or programmatically,
                    //begins the initialization process for an object that is used on a XAML.
                    tempImgSrc.UriSource = tempUri;//Is a Uri object that represents the path of the image to
                    //load as a valid Uri.
                    tempImgSrc.EndInit();   //Signifies the end of the BitmapImage initialization process.
                    myIcon.Source = tempImgSrc; //gets or sets the source for the icon Image Control
                                                //that is created by this method.
                }

                myLabel.Content = headerText;

                stackPanelObj.Children.Add(myIcon);
                stackPanelObj.Children.Add(myLabel);

                // A null nodeName throws here and is caught below; hyphens are replaced under the
                // same naming rule TameID follows, and the result is reused for the three menu
                // items.
                nodeName = nodeName.Replace("-", "_");
                localTreeViewItemField.Name = nodeName;
                localTreeViewItemField.Header = stackPanelObj;
                localTreeViewItemField.IsExpanded = true;
                // Selected is a routed event, so this handler also runs when a child item is
                // selected unless an earlier handler marks the event handled.
                localTreeViewItemField.Selected += new RoutedEventHandler(callBack);
                localTreeViewItemField.LostFocus += new RoutedEventHandler(lostFocusCallBack);

                ToolTip myToolTip = new ToolTip();

                localTreeViewItemField.ToolTip = toolTipText;

                MenuItem myBeforeMenuItem = new MenuItem();
                myBeforeMenuItem.Header = "Before";
                myBeforeMenuItem.Click += new RoutedEventHandler(beforeHandler);
                // Each menu item carries the node's name, so one shared Before, After or Delete
                // handler can read it from the sender.
                myBeforeMenuItem.Name = nodeName;

                MenuItem myAfterMenuItem = new MenuItem();
                myAfterMenuItem.Header = "After";
                myAfterMenuItem.Click += new RoutedEventHandler(afterHandler);
                myAfterMenuItem.Name = nodeName;

                MenuItem myDeleteMenuItem = new MenuItem();
                myDeleteMenuItem.Header = "Delete";
                myDeleteMenuItem.Click += new RoutedEventHandler(deleteHandler);
                myDeleteMenuItem.Name = nodeName;

                System.Collections.Generic.List<MenuItem> inputList = new System.Collections.Generic.List<MenuItem> {
                    myBeforeMenuItem, myAfterMenuItem, myDeleteMenuItem
                };

                ContextMenu contextMenu = new ContextMenu();
                // MenuItem objects placed in ItemsSource serve as their own containers, so these
                // items appear in the menu directly with their handlers attached.
                contextMenu.ItemsSource = inputList;

                localTreeViewItemField.ContextMenu = contextMenu;
            }
            catch (Exception genEx)
            {
                // Any failure is shown to the user as an error message box, and the incomplete
                // item is still returned.
                StaticDialogBoxManager.ShowMessage("Failed creating TreeViewItem: " + genEx.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
            return localTreeViewItemField;
        }	/* CreateTreeViewItem()*/
    }
}
