/*
 * Reads fixed-width numbers out of a byte array and turns numbers into bytes, both through
 * System.BitConverter, with an option to reverse the byte order. Each reader copies exactly the
 * type's width from startIndex into a scratch array, reverses it when asked, decodes it, and
 * advances startIndex by that width. The by-value overloads forward to these readers and drop the
 * new position. BitHelper calls the ref readers and the writers with reverse set, treating buffer
 * data as big-endian. BitConverter follows the host's byte order, so the examples below assume a
 * little-endian host.
 */
using System;
using System.Linq;

namespace JalleTo
{
    public class CgBitConverter
    {
        #region 从字节码中获取数据（强制转换）

        /// <summary>
        /// 从字节码流中提取数据
        /// </summary>
        /// <param name="data">字节数据</param>
        /// <param name="startIndex">开始索引</param>
        /// <param name="reverse">反转数据</param>
        /// <returns>数据</returns>
        public static double ToDouble(byte[] data, ref int startIndex, bool reverse)
        {
            var resultBytes = new byte[8];
            // Array.Copy throws ArgumentException when fewer than 8 bytes remain after startIndex,
            // before startIndex is touched, so a failed read leaves the caller's position as it
            // was.
            Array.Copy(data, startIndex, resultBytes, 0, resultBytes.Length);

            if (reverse)
            {
                // Reversing treats the eight bytes as big-endian: 3F F0 00 00 00 00 00 00 then
                // decodes as 1.0.
                Array.Reverse(resultBytes);
            }

            startIndex += resultBytes.Length;
            return BitConverter.ToDouble(resultBytes, 0);
        }

        /// <summary>
        /// 从字节码流中提取数据
        /// </summary>
        /// <param name="data">字节数据</param>
        /// <param name="startIndex">开始索引</param>
        /// <param name="reverse">反转数据</param>
        /// <returns>数据</returns>
        public static double ToDouble(byte[] data, int startIndex, bool reverse)
        {
            // startIndex is a local copy here, so the advanced position is discarded after the
            // read.
            return ToDouble(data, ref startIndex, reverse);
        }

        /// <summary>
        /// 从字节码流中提取数据
        /// </summary>
        /// <param name="data">字节数据</param>
        /// <param name="startIndex">开始索引</param>
        /// <param name="reverse">反转数据</param>
        /// <returns>数据</returns>
        public static short ToInt16(byte[] data, ref int startIndex, bool reverse)
        {
            var resultBytes = new byte[2];
            Array.Copy(data, startIndex, resultBytes, 0, resultBytes.Length);

            if (reverse)
            {
                // With reverse, FF FE decodes as -2; without it, the same bytes give 0xFEFF, which
                // is -257.
                Array.Reverse(resultBytes);
            }

            // The position moves by 2, so consecutive calls read consecutive fields.
            startIndex += resultBytes.Length;
            return BitConverter.ToInt16(resultBytes, 0);
        }

        /// <summary>
        /// 从字节码流中提取数据
        /// </summary>
        /// <param name="data">字节数据</param>
        /// <param name="startIndex">开始索引</param>
        /// <param name="reverse">反转数据</param>
        /// <returns>数据</returns>
        public static short ToInt16(byte[] data, int startIndex, bool reverse)
        {
            // Reads the two bytes at startIndex without reporting where the next field starts.
            return ToInt16(data, ref startIndex, reverse);
        }

        /// <summary>
        /// 从字节码流中提取数据
        /// </summary>
        /// <param name="data">字节数据</param>
        /// <param name="startIndex">开始索引</param>
        /// <param name="reverse">反转数据</param>
        /// <returns>数据</returns>
        public static int ToInt32(byte[] data, ref int startIndex, bool reverse)
        {
            var resultBytes = new byte[4];
            Array.Copy(data, startIndex, resultBytes, 0, resultBytes.Length);

            if (reverse)
            {
                // With reverse, 00 00 01 00 decodes as 256; without it, the same bytes give 65536.
                Array.Reverse(resultBytes);
            }

            startIndex += resultBytes.Length;
            return BitConverter.ToInt32(resultBytes, 0);
        }

        /// <summary>
        /// 从字节码流中提取数据
        /// </summary>
        /// <param name="data">字节数据</param>
        /// <param name="startIndex">开始索引</param>
        /// <param name="reverse">反转数据</param>
        /// <returns>数据</returns>
        public static int ToInt32(byte[] data, int startIndex, bool reverse)
        {
            // Convenient for a single read at a known index; sequential parsing needs the ref
            // overload.
            return ToInt32(data, ref startIndex, reverse);
        }

        /// <summary>
        /// 从字节码流中提取数据
        /// </summary>
        /// <param name="data">字节数据</param>
        /// <param name="startIndex">开始索引</param>
        /// <param name="reverse">反转数据</param>
        /// <returns>数据</returns>
        public static long ToInt64(byte[] data, ref int startIndex, bool reverse)
        {
            var resultBytes = new byte[8];
            Array.Copy(data, startIndex, resultBytes, 0, resultBytes.Length);

            if (reverse)
            {
                // Eight bytes are consumed; reversing 00 00 00 00 00 00 00 01 gives 1.
                Array.Reverse(resultBytes);
            }

            startIndex += resultBytes.Length;
            return BitConverter.ToInt64(resultBytes, 0);
        }

        /// <summary>
        /// 从字节码流中提取数据
        /// </summary>
        /// <param name="data">字节数据</param>
        /// <param name="startIndex">开始索引</param>
        /// <param name="reverse">反转数据</param>
        /// <returns>数据</returns>
        public static long ToInt64(byte[] data, int startIndex, bool reverse)
        {
            return ToInt64(data, ref startIndex, reverse);
        }

        /// <summary>
        /// 从字节码流中提取数据
        /// </summary>
        /// <param name="data">字节数据</param>
        /// <param name="startIndex">开始索引</param>
        /// <param name="reverse">反转数据</param>
        /// <returns>数据</returns>
        public static float ToSingle(byte[] data, ref int startIndex, bool reverse)
        {
            var resultBytes = new byte[4];
            Array.Copy(data, startIndex, resultBytes, 0, resultBytes.Length);

            if (reverse)
            {
                // With reverse, 3F 80 00 00 decodes as 1.0f.
                Array.Reverse(resultBytes);
            }

            startIndex += resultBytes.Length;
            return BitConverter.ToSingle(resultBytes, 0);
        }

        /// <summary>
        /// 从字节码流中提取数据
        /// </summary>
        /// <param name="data">字节数据</param>
        /// <param name="startIndex">开始索引</param>
        /// <param name="reverse">反转数据</param>
        /// <returns>数据</returns>
        public static float ToSingle(byte[] data, int startIndex, bool reverse)
        {
            return ToSingle(data, ref startIndex, reverse);
        }

        /// <summary>
        /// 从字节码流中提取数据
        /// </summary>
        /// <param name="data">字节数据</param>
        /// <param name="startIndex">开始索引</param>
        /// <param name="reverse">反转数据</param>
        /// <returns>数据</returns>
        public static ushort ToUInt16(byte[] data, ref int startIndex, bool reverse)
        {
            var resultBytes = new byte[2];
            Array.Copy(data, startIndex, resultBytes, 0, resultBytes.Length);

            if (reverse)
            {
                // With reverse, 12 34 gives 0x1234 (4660); without it, the result is 0x3412
                // (13330).
                Array.Reverse(resultBytes);
            }

            startIndex += resultBytes.Length;
            return BitConverter.ToUInt16(resultBytes, 0);
        }

        /// <summary>
        /// 从字节码流中提取数据
        /// </summary>
        /// <param name="data">字节数据</param>
        /// <param name="startIndex">开始索引</param>
        /// <param name="reverse">反转数据</param>
        /// <returns>数据</returns>
        public static ushort ToUInt16(byte[] data, int startIndex, bool reverse)
        {
            return ToUInt16(data, ref startIndex, reverse);
        }

        /// <summary>
        /// 从字节码流中提取数据
        /// </summary>
        /// <param name="data">字节数据</param>
        /// <param name="startIndex">开始索引</param>
        /// <param name="reverse">反转数据</param>
        /// <returns>数据</returns>
        public static uint ToUInt32(byte[] data, ref int startIndex, bool reverse)
        {
            var resultBytes = new byte[4];
            Array.Copy(data, startIndex, resultBytes, 0, resultBytes.Length);

            if (reverse)
            {
                Array.Reverse(resultBytes);
            }

            // The position moves by 4. FF FF FF FF gives 4294967295 whether reversed or not, since
            // those bytes read the same both ways.
            startIndex += resultBytes.Length;
            return BitConverter.ToUInt32(resultBytes, 0);
        }

        /// <summary>
        /// 从字节码流中提取数据
        /// </summary>
        /// <param name="data">字节数据</param>
        /// <param name="startIndex">开始索引</param>
        /// <param name="reverse">反转数据</param>
        /// <returns>数据</returns>
        public static uint ToUInt32(byte[] data, int startIndex, bool reverse)
        {
            return ToUInt32(data, ref startIndex, reverse);
        }

        /// <summary>
        /// 从字节码流中提取数据
        /// </summary>
        /// <param name="data">字节数据</param>
        /// <param name="startIndex">开始索引</param>
        /// <param name="reverse">反转数据</param>
        /// <returns>数据</returns>
        public static ulong ToUInt64(byte[] data, ref int startIndex, bool reverse)
        {
            var resultBytes = new byte[8];
            Array.Copy(data, startIndex, resultBytes, 0, resultBytes.Length);

            if (reverse)
            {
                // Reversal puts 8-byte big-endian data into BitConverter's order before the
                // unsigned decode.
                Array.Reverse(resultBytes);
            }

            startIndex += resultBytes.Length;
            return BitConverter.ToUInt64(resultBytes, 0);
        }

        /// <summary>
        /// 从字节码流中提取数据
        /// </summary>
        /// <param name="data">字节数据</param>
        /// <param name="startIndex">开始索引</param>
        /// <param name="reverse">反转数据</param>
        /// <returns>数据</returns>
        public static ulong ToUInt64(byte[] data, int startIndex, bool reverse)
        {
            return ToUInt64(data, ref startIndex, reverse);
        }

        #endregion

        #region 转换不同数据类型为字节码（保存在字节码高位，剩余的高地址补零）

        /// <summary>
        /// 转换Int16值到字节码
        /// </summary>
        /// <param name="value">Int16值</param>
        /// <param name="reverse">反转字节序</param>
        /// <returns></returns>
        public static byte[] GetBytes(short value, bool reverse)
        {
            // BitConverter.GetBytes allocates a new array on each call, so reversing it in place
            // changes no shared data.
            var bytes = BitConverter.GetBytes(value);
            if (reverse)
            {
                // -2 yields FE FF, which is reversed to FF FE, the form ToInt16 reads back with
                // reverse set.
                Array.Reverse(bytes);
            }

            return bytes;
        }

        /// <summary>
        /// 转换Int32值到字节码
        /// </summary>
        /// <param name="value">Int32值</param>
        /// <param name="reverse">反转字节序</param>
        /// <returns></returns>
        public static byte[] GetBytes(int value, bool reverse)
        {
            var bytes = BitConverter.GetBytes(value);
            if (reverse)
            {
                // 256 yields 00 01 00 00, which is reversed to 00 00 01 00.
                Array.Reverse(bytes);
            }

            return bytes;
        }

        /// <summary>
        /// 转换Int64值到字节码
        /// </summary>
        /// <param name="value">Int64值</param>
        /// <param name="reverse">反转字节序</param>
        /// <returns></returns>
        public static byte[] GetBytes(long value, bool reverse)
        {
            var bytes = BitConverter.GetBytes(value);
            if (reverse)
            {
                // The output is always 8 bytes, whatever the value's magnitude.
                Array.Reverse(bytes);
            }

            return bytes;
        }

        /// <summary>
        /// 转换UInt16值到字节码
        /// </summary>
        /// <param name="value">UInt16值</param>
        /// <param name="reverse">反转字节序</param>
        /// <returns></returns>
        public static byte[] GetBytes(ushort value, bool reverse)
        {
            var bytes = BitConverter.GetBytes(value);
            if (reverse)
            {
                // 4660 yields 34 12, which is reversed to 12 34.
                Array.Reverse(bytes);
            }

            return bytes;
        }

        /// <summary>
        /// 转换UInt32值到字节码
        /// </summary>
        /// <param name="value">UInt32值</param>
        /// <param name="reverse">反转字节序</param>
        /// <returns></returns>
        public static byte[] GetBytes(uint value, bool reverse)
        {
            var bytes = BitConverter.GetBytes(value);
            if (reverse)
            {
                // Reversed output for 1 is 00 00 00 01, which ToUInt32 with reverse reads back as
                // 1.
                Array.Reverse(bytes);
            }

            return bytes;
        }


        /// <summary>
        /// 转换UInt64值到字节码
        /// </summary>
        /// <param name="value">UInt64值</param>
        /// <param name="reverse">反转字节序</param>
        /// <returns></returns>
        public static byte[] GetBytes(ulong value, bool reverse)
        {
            var bytes = BitConverter.GetBytes(value);
            if (reverse)
            {
                // Eight bytes, reversed end to end when asked.
                Array.Reverse(bytes);
            }

            return bytes;
        }

        /// <summary>
        /// 转换Double值到字节码
        /// </summary>
        /// <param name="value">Double值</param>
        /// <param name="reverse">反转字节序</param>
        /// <returns></returns>
        public static byte[] GetBytes(double value, bool reverse)
        {
            var bytes = BitConverter.GetBytes(value);
            if (reverse)
            {
                // 1.0 yields 00 00 00 00 00 00 F0 3F, which is reversed to 3F F0 00 00 00 00 00
                // 00.
                Array.Reverse(bytes);
            }

            return bytes;
        }

        /// <summary>
        /// 转换float值到字节码
        /// </summary>
        /// <param name="value">float值</param>
        /// <param name="reverse">反转字节序</param>
        /// <returns></returns>
        public static byte[] GetBytes(float value, bool reverse)
        {
            var bytes = BitConverter.GetBytes(value);
            if (reverse)
            {
                // 1.0f yields 00 00 80 3F, which is reversed to 3F 80 00 00.
                Array.Reverse(bytes);
            }

            return bytes;
        }

        #endregion
    }
}
