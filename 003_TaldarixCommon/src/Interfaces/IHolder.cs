namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// A holder definition (plate, rack ...) that a method runs on (Taldarix.Common.Holder).
    /// </summary>
    public interface IHolder
    {
        string Name { get; set; }

        int ConsumablePartNumber { get; set; }

        int MaxUsagesPerPosition { get; set; }

        bool RequiresIPValidation { get; set; }

        bool HasValidSignature { get; set; }
    }
}
