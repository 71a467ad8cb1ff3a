using System;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// Bar Code Read Event 
    /// </summary>
    /// <param name="sender">Object that generated this event.</param>
    /// <param name="e"> Bar Code Event Arguments, that are associated with this event.</param>
    public delegate void BarCodeReadEvent(object sender, BarcodeEventArgs e);
}
