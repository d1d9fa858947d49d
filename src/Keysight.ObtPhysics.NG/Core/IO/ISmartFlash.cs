namespace Keysight.ObtPhysics.NG.Core.IO
{
    /// <summary>
    /// A flash device that erases, writes and verifies the blocks it is given (the remote head's CAL flash).
    /// </summary>
    public interface ISmartFlash
    {
        void WriteEraseVerify(uint address, byte[] data, uint startIndex, uint numberOfBytesToWrite, uint retryAttempts);

        void Read(uint address, byte[] data, uint startIndex, uint numberOfBytesToRead, uint retryAttempts);
    }
}
