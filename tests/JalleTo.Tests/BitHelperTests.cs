/*
 * Checks the JalleTo byte helpers against fixed inputs and exact expected bytes or text, covering
 * struct marshalling, hex and binary strings, search and fill, bit fields, primitive conversion
 * and CRC16. Several cases write with one helper and read back with its partner, and the trailing
 * true flag selects big-endian order, as the expected bytes show.
 */
using System;
using System.Runtime.InteropServices;
using JalleTo;
using Xunit;

namespace JalleTo.Tests
{
    public class BitHelperTests
    {
        public struct Header
        {
            public ushort A;
            public int B;
        }

        [Fact]
        public void StructRoundTripsInBothByteOrders()
        {
            var header = new Header { A = 1, B = 2 };
            Assert.Equal(header, BitHelper.BytesToStruct<Header>(BitHelper.StructToBytes(header), 0));

            var bigEndian = BitHelper.StructToBytes(header, true);
            // A=1 gives 00-01 and B=2 gives 00-00-00-02 with no gap between them, so the helper
            // packs this struct into six bytes rather than padding B to a four-byte boundary.
            Assert.Equal("00-01-00-00-00-02", BitConverter.ToString(bigEndian));
            Assert.Equal(header, BitHelper.BytesToStruct<Header>(bigEndian, 0, true));
            // From offset 1 only five of the six bytes remain, one short of the struct.
            Assert.Throws<ArgumentOutOfRangeException>(() => BitHelper.BytesToStruct<Header>(bigEndian, 1, true));
        }

        [Fact]
        public void HexAndBinaryTextRoundTrip()
        {
            var data = new byte[] { 0x01, 0xAB };
            Assert.Equal("01AB", BitHelper.ConvertBytesToHexString(data));
            Assert.Equal("0A-FF", BitHelper.ConvertBytesToHexString(new byte[] { 0x0A, 0xFF }, "-"));
            Assert.Equal(data, BitHelper.ConvertHexStringToBytes("01AB"));
            Assert.Equal(data, BitHelper.ConvertBinStringToBytes(BitHelper.ConvertBytesToBinString(data)));
            Assert.True(BitHelper.CompareByte(data, new byte[] { 0x01, 0xAB }));
            // G is not a hex digit, so the Try form reports false instead of throwing.
            Assert.False(BitHelper.TryConvertHexStringToBytes("0G", out _));
        }

        [Fact]
        public void BadModeAndEmptyRangeAreRejected()
        {
            Assert.Throws<ArgumentException>(() => BitHelper.ConvertBytesToHexString(Array.Empty<byte>(), 3));
            Assert.Throws<ArgumentException>(() => BitHelper.ConvertBytesToHexString(new byte[] { 1 }, 0, 2, 0));
            Assert.Equal(string.Empty, BitHelper.ConvertBytesToHexString(null, "-"));
        }

        [Fact]
        public void SearchesAndFillsBytes()
        {
            var data = new byte[] { 1, 2, 3, 2, 3 };
            Assert.Equal(1, BitHelper.IndexOf(data, new byte[] { 2, 3 }));
            Assert.Equal(3, BitHelper.IndexOf(data, 2, new byte[] { 2, 3 }));
            Assert.True(BitHelper.StartWith(data, new byte[] { 1, 2 }));
            Assert.Throws<ArgumentNullException>(() => BitHelper.IndexOf(null, 0, new byte[] { 1 }));
            BitHelper.Memset(data, 1, 2, 9);
            Assert.Equal(new byte[] { 1, 9, 9, 2, 3 }, data);
        }

        /// <summary>
        /// Offset 0 is the most significant bit of the first byte: six ones from there give 0xFC,
        /// and a 12-bit value at offset 4 fills the low nibble of byte 0 and all of byte 1, giving
        /// 0A-BC.
        /// </summary>
        [Theory]
        [InlineData(0, 6, 0x3Fu, "FC-00")]
        [InlineData(0, 14, 0x3FFFu, "FF-FC")]
        [InlineData(4, 12, 0xABCu, "0A-BC")]
        public void SetsABitFieldWithoutTouchingTheBitsAroundIt(int offset, int length, uint value, string expected)
        {
            var data = new byte[2];
            BitHelper.SetBitVal_UInt32(data, offset, length, value, true);
            Assert.Equal(expected, BitConverter.ToString(data));
            Assert.Equal(value, BitHelper.GetBitVal_UInt32(data, offset, length, true));
        }

        [Fact]
        public void SetsAFieldInsideOneByte()
        {
            var data = new byte[] { 0xFF };
            // 0xFF with bits 3 to 6 cleared is 1110 0001, that is 0xE1.
            BitHelper.SetBitVal_UInt32(data, 3, 4, 0, true);
            Assert.Equal(0xE1, data[0]);
            // Writing 5 (101) into bits 2 to 4 of 1110 0001 gives 1110 1001, that is 0xE9.
            BitHelper.SetBitVal_Int32(data, 2, 3, 5, true);
            Assert.Equal(0xE9, data[0]);
            BitHelper.SetBitVal_UInt64(data, 1, 6, 0, true);
            Assert.Equal(0x81, data[0]);
            // The signed reader sign-extends the 3-bit field 101, so it reads -3 instead of 5.
            Assert.Equal(-3, BitHelper.GetBitVal_Int32(new byte[] { 0xE9 }, 2, 3, true));
        }

        [Fact]
        public void ConvertsPrimitivesInEitherByteOrder()
        {
            var bytes = CgBitConverter.GetBytes(0x01020304, true);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, bytes);
            Assert.Equal(0x01020304, CgBitConverter.ToInt32(bytes, 0, true));
            int index = 0;
            // The ref overload advances the index past the eight bytes it read.
            Assert.Equal(2.5, CgBitConverter.ToDouble(CgBitConverter.GetBytes(2.5, false), ref index, false));
            Assert.Equal(8, index);
        }

        [Fact]
        public void ComputesCrc16()
        {
            Assert.Equal(new byte[] { 0x29, 0xB1 }, CRCHelper.GetCRC16(System.Text.Encoding.ASCII.GetBytes("123456789")));
        }
    }
}
