using System;

namespace JaltaRia
{
    /// <summary>
    /// One HID interface of the hub, found by vendor and product id. ManagedHidClass fills the
    /// report buffers and the version each time it opens the interface; the requests are built in
    /// and read from these buffers.
    /// </summary>
    public class HidObject
    {
        private ushort vendorId;
        private ushort productId;

        public HidObject(ushort VendorId, ushort ProductId)
        {
            vendorId = VendorId;
            productId = ProductId;
        }

        public ushort VendorId
        {
            get { return vendorId; }
        }

        public ushort ProductId
        {
            get { return productId; }
        }

        public byte[] InputReportBuffer { get; set; }
        public byte[] OutputReportBuffer { get; set; }
        public byte[] FeatureReportBuffer { get; set; }
        public short VersionNumber { get; set; }
        public int ColumnNumber { get; set; }
        public bool IsColumnNumberValid { get; set; }
    }
}
