namespace Keysight.ObtPhysics.NG.Core.IO
{
    /// <summary>
    /// Named analog test points of a hardware controller.
    /// </summary>
    public interface IAnalogDebug
    {
        /// <summary>
        /// The names MeasureTestPoint takes.
        /// </summary>
        string[] GetAllTestPoints();

        /// <summary>
        /// The test point's voltage.
        /// </summary>
        double MeasureTestPoint(string name);
    }

    /// <summary>
    /// A flash device erased and written in blocks.
    /// </summary>
    public interface IBlockFlash
    {
        /// <summary>
        /// Queries the device's geometry; call before anything else.
        /// </summary>
        void Init();

        /// <summary>
        /// Size of the device in bytes.
        /// </summary>
        uint DeviceSize { get; }

        /// <summary>
        /// Size of an erase block; erases start on one.
        /// </summary>
        uint EraseBlockSize { get; }

        /// <summary>
        /// Alignment of the start of a write.
        /// </summary>
        uint WriteByteAlignment { get; }

        /// <summary>
        /// Bytes per read transfer.
        /// </summary>
        uint ReadChunkSize { get; set; }

        /// <summary>
        /// Bytes per write transfer.
        /// </summary>
        uint WriteChunkSize { get; }

        /// <summary>
        /// Alignment of addresses (1: byte addressable).
        /// </summary>
        uint WordAlignment { get; }

        /// <summary>
        /// Erases the blocks covering size bytes from address (erased bytes read 0xFF).
        /// </summary>
        void BlockErase(uint address, uint size);

        /// <summary>
        /// Programs erased bytes at address.
        /// </summary>
        void BlockWrite(uint address, byte[] data, uint startIndex, uint numberOfBytesToWrite);

        /// <summary>
        /// Reads numberOfBytesToRead bytes at address into data from startIndex. FlashLib retries
        /// this and the other members only on FlashException or ProtocolException. After a write,
        /// FlashLib compares a read of the whole block with what it programmed.
        /// </summary>
        void BlockRead(uint address, byte[] data, uint startIndex, uint numberOfBytesToRead);
    }

    /// <summary>
    /// A flash that takes care of erasing, keeping what else its blocks hold, and verifying.
    /// </summary>
    public interface ISmartFlash
    {
        /// <summary>
        /// Writes the bytes at address (any alignment), keeping the rest of the blocks it touches, and verifies
        /// them; retryAttempts further attempts after a failure.
        /// </summary>
        void WriteEraseVerify(uint address, byte[] data, uint startIndex, uint numberOfBytesToWrite, uint retryAttempts);

        /// <summary>
        /// Reads the bytes at address; retryAttempts further attempts after a failure.
        /// </summary>
        void Read(uint address, byte[] data, uint startIndex, uint numberOfBytesToRead, uint retryAttempts);
    }
}
