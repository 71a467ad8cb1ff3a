/*
 * Holds one method name for a list, with a selection flag and a display name that appends " (Not
 * Found)" when Exists, which defaults to true, is false.
 */
using System.Windows.Controls;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Prism.Commands;
using Prism.Events;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class MethodNameViewModel
    {
        public string MethodName { get; set; }

        public bool IsSelected { get; set; }

        public string DisplayName => Exists ? MethodName : MethodName + " (Not Found)";

        public bool Exists { get; set; } = true;
    }
}
