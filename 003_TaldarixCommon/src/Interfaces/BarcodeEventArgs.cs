using System;

namespace Taldarix.Common.Interfaces
{
    public class BarcodeEventArgs : EventArgs
    {
        public BarcodeEventArgs(string barcode)
        {
            Barcode = barcode;
        }

        public string Barcode { get; }
    }
}
