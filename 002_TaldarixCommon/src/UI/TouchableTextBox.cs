/*
 * Text box whose Tag names the parameter it edits. Focus opens the on-screen keyboard through its
 * view model (TouchableBoxBase), and FormatParameter lets the view model rewrite the text in the
 * tag's format once the keyboard is done.
 */
using System;

namespace Taldarix.Common.UI
{
    public class TouchableTextBox : TouchableBoxBase
    {
        public void FormatParameter()
        {
            var tagName = Convert.ToString(Tag);
            if (_viewModel != null && !string.IsNullOrEmpty(tagName))
                _viewModel.FormatParameter(tagName);
        }
    }
}
