/*
 * Converts between raw byte buffers and typed values: fixed-layout structs, hex and binary text,
 * searched byte patterns, filled ranges, and bit fields that start at any bit position. Structs
 * are either copied through unmanaged memory in their marshalled layout or, when big-endian is
 * requested, walked field by field through reflection, with each multi-byte field read or written
 * through CgBitConverter with its bytes reversed. The text converters format each byte on its own
 * and join the pieces according to a mode number or separator. The bit-field readers and writers
 * share one arithmetic: a bit offset splits into a byte index and a bit index, and the field
 * covers every byte from the first bit to the last.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace JalleTo
{
    public static class BitHelper
    {
        #region 结构体与字节数组

        /// <summary>
        /// 按固定格式定义的结构体与byte数组之间的转换，转换时可以根据将数据从大端模式转换为小端模式
        /// </summary>
        /// <param name="bytes">数据包</param>
        /// <param name="offset">起始位置</param>
        /// <param name="isBigEndian">大端模式</param>
        /// <returns></returns>
        public static T BytesToStruct<T>(byte[] bytes, int offset, bool isBigEndian = false) where T : struct
        {
            // offset is passed by value here, so the position that the ref overload advances is
            // discarded; callers reading several structs in a row from one buffer need the ref
            // overload.
            return BytesToStruct<T>(bytes, ref offset, isBigEndian);
        }

        /// <summary>
        /// 按固定格式定义的结构体与byte数组之间的转换，转换时可以根据将数据从大端模式转换为小端模式
        /// </summary>
        /// <param name="bytes">数据包</param>
        /// <param name="offset">起始位置</param>
        /// <param name="isBigEndian">大端模式</param>
        /// <returns></returns>
        public static T BytesToStruct<T>(byte[] bytes, ref int offset, bool isBigEndian = false) where T : struct
        {
            // The bounds check uses the marshalled size for the memory copy, and the sum of the
            // field sizes for the big-endian path, which reads the fields one by one without padding.
            var length = !isBigEndian ? Marshal.SizeOf(typeof(T)) : typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public)
                .Sum(f => f.FieldType == typeof(byte[]) ? (f.GetCustomAttributes(typeof(MarshalAsAttribute), false)[0] as MarshalAsAttribute).SizeConst
                    : f.FieldType.IsPrimitive ? Marshal.SizeOf(f.FieldType) : 0);
            // A struct that does not fit between offset and the end of the buffer is rejected
            // before any byte is read, so offset is left unchanged. With isBigEndian, fields of
            // unsupported types add 0 to length and are rejected later by the field loop.
            if (offset + length > bytes.Length)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (!isBigEndian)
            {
                // The marshaller rebuilds the struct from unmanaged memory, so the bytes go into a
                // temporary native block of exactly the marshalled size. The finally block frees
                // it even when PtrToStructure throws.
                var ptr = Marshal.AllocHGlobal(length);
                try
                {
                    Marshal.Copy(bytes, offset, ptr, length);
                    // The caller's position advances by the full marshalled size, padding
                    // included, so the next read starts right after this struct's bytes.
                    offset += length;

                    return Marshal.PtrToStructure<T>(ptr);
                }
                finally
                {
                    Marshal.FreeHGlobal(ptr);
                }
            }

            // The big-endian path reads fields in the order GetFields returns them, with no gaps
            // between them, so that order is the byte layout; StructToBytes writes with the same
            // field list.
            var fieldInfos = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public); // 获取所有属性	
            // A struct with no public instance fields has nothing to read and is rejected, whereas
            // StructToBytes returns null for the same type.
            if (fieldInfos.Length == 0)
            {
                throw new ArgumentException("结构体未包含公共属性");
            }

            // Every multi-byte field is stored big-endian in the buffer, so each read reverses the
            // bytes before BitConverter decodes them; on a little-endian host the bytes 00 00 01
            // 00 give an int of 256.
            const bool reverse = true;
            // The instance is boxed once and all fields are set on that box; calling SetValue on
            // an unboxed T would box a fresh copy on every call, and each assignment would be
            // lost.
            var result = (object)Activator.CreateInstance<T>();
            foreach (var field in fieldInfos)   // 循环结构体字段
            {
                var fType = field.FieldType;

                if (fType == typeof(int))
                {
                    // Each CgBitConverter read moves offset past the field, 4 bytes here, so the
                    // next field starts right after it.
                    field.SetValue(result, CgBitConverter.ToInt32(bytes, ref offset, reverse));
                }
                else if (fType == typeof(uint))
                {
                    field.SetValue(result, CgBitConverter.ToUInt32(bytes, ref offset, reverse));
                }
                else if (fType == typeof(short))
                {
                    field.SetValue(result, CgBitConverter.ToInt16(bytes, ref offset, reverse));
                }
                else if (fType == typeof(ushort))
                {
                    field.SetValue(result, CgBitConverter.ToUInt16(bytes, ref offset, reverse));
                }
                else if (fType == typeof(byte))
                {
                    // A single byte needs no reordering and is read directly, advancing offset by
                    // one.
                    field.SetValue(result, bytes[offset++]);
                }
                else if (fType == typeof(sbyte))
                {
                    // The cast reinterprets the byte, so 0xFF is read as -1.
                    field.SetValue(result, (sbyte)bytes[offset++]);
                }
                else if (fType == typeof(long))
                {
                    field.SetValue(result, CgBitConverter.ToInt64(bytes, ref offset, reverse));
                }
                else if (fType == typeof(ulong))
                {
                    field.SetValue(result, CgBitConverter.ToUInt64(bytes, ref offset, reverse));
                }
                else if (fType == typeof(float))
                {
                    field.SetValue(result, CgBitConverter.ToSingle(bytes, ref offset, reverse));
                }
                else if (fType == typeof(double))
                {
                    field.SetValue(result, CgBitConverter.ToDouble(bytes, ref offset, reverse));
                }
                else if (fType == typeof(byte[]))
                {
                    // The width of an array field comes from its MarshalAs SizeConst, and the
                    // lookup indexes the first attribute found, so every byte[] field must carry
                    // that attribute.
                    var byteCount = (field.GetCustomAttributes(typeof(MarshalAsAttribute), false)[0] as MarshalAsAttribute).SizeConst;
                    // Skip and Take copy byteCount bytes into a new array. The bounds check
                    // already counted this width in length, so the slice always has its full size.
                    field.SetValue(result, bytes.Skip(offset).Take(byteCount).ToArray());
                    offset += byteCount;
                }
                else
                {
                    // Any field type other than the listed primitives and byte arrays stops the
                    // read; the caller's offset then points at the start of that field.
                    throw new NotSupportedException(string.Format(@"不支持的数据类型：{0}", fType));
                }
            }

            // Unboxing copies the filled box back out as T.
            return (T)result;
        }

        /// <summary>
        /// 结构体转换为字节数组
        /// </summary>
        /// <typeparam name="T">结构体类型</typeparam>
        /// <param name="obj">结构体实例</param>
        /// <param name="isBigEndian">大端模式</param>
        /// <returns>字节数据</returns>
        public static byte[] StructToBytes<T>(T obj, bool isBigEndian = false) where T : struct
        {
            if (!isBigEndian)
            {
                // Marshal.SizeOf gives the unmanaged layout size, which includes padding. With
                // default packing, an int followed by a short marshals to 8 bytes, while the
                // big-endian branch writes 6.
                var size    = Marshal.SizeOf<T>(obj);
                var ptr     = Marshal.AllocHGlobal(size);
                try
                {
                    // fDeleteOld is false because the block is freshly allocated and holds no
                    // earlier struct whose references would need releasing.
                    Marshal.StructureToPtr(obj, ptr, false);
                    var bytes = new byte[size];
                    Marshal.Copy(ptr, bytes, 0, size);
                    return bytes;
                }
                finally
                {
                    Marshal.FreeHGlobal(ptr);
                }
            }

            // Walks the same field list in the same order as BytesToStruct, so a struct written
            // here reads back field for field when isBigEndian is set on both sides.
            var fieldInfos = obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);    // 获取所有属性	
            if (fieldInfos.Length == 0)
            {
                // A struct without public instance fields yields null rather than an empty array.
                return null;
            }

            // Multi-byte values are reversed from BitConverter's order before they are appended;
            // on a little-endian host an int of 256 appends 00 00 01 00.
            const bool reverse = true;
            var result = new List<byte>();
            foreach (var field in fieldInfos)   // 循环结构体字段
            {
                var fType = field.FieldType;
                // GetValue returns the field boxed; each branch unboxes it as the exact field type
                // before encoding.
                var value = field.GetValue(obj);

                if (fType == typeof(Int32))
                {
                    result.AddRange(CgBitConverter.GetBytes((int)value, reverse));
                }
                else if (fType == typeof(UInt32))
                {
                    result.AddRange(CgBitConverter.GetBytes((uint)value, reverse));
                }
                else if (fType == typeof(Int16))
                {
                    result.AddRange(CgBitConverter.GetBytes((short)value, reverse));
                }
                else if (fType == typeof(UInt16))
                {
                    result.AddRange(CgBitConverter.GetBytes((ushort)value, reverse));
                }
                else if (fType == typeof(Byte))
                {
                    result.Add((byte)value);
                }
                else if (fType == typeof(SByte))
                {
                    result.Add((byte)value);
                }
                else if (fType == typeof(Int64))
                {
                    result.AddRange(CgBitConverter.GetBytes((long)value, reverse));
                }
                else if (fType == typeof(UInt64))
                {
                    result.AddRange(CgBitConverter.GetBytes((ulong)value, reverse));
                }
                else if (fType == typeof(Single))
                {
                    result.AddRange(CgBitConverter.GetBytes((float)value, reverse));
                }
                else if (fType == typeof(Double))
                {
                    result.AddRange(CgBitConverter.GetBytes((double)value, reverse));
                }
                else if (fType == typeof(byte[]))
                {
                    // An array field is written at its fixed SizeConst width. A shorter array is
                    // padded with zeros, so {1, 2} with SizeConst 4 becomes 01 02 00 00, and an
                    // array longer than SizeConst makes CopyTo throw.
                    var byteCount   = (field.GetCustomAttributes(typeof(MarshalAsAttribute), false)[0] as MarshalAsAttribute).SizeConst;
                    var fieldData   = (byte[])value;
                    var tempData    = new byte[byteCount];
                    fieldData.CopyTo(tempData, 0);
                    result.AddRange(tempData);
                }
                else
                {
                    // An unsupported field type stops the conversion, and the bytes collected so
                    // far are dropped.
                    throw new NotSupportedException(string.Format(@"不支持的数据类型：{0}", fType));
                }
            }

            // With no padding between fields, the length is the sum of the field widths: an int
            // and a short give 6 bytes.
            return result.ToArray();
        }

        #endregion

        #region 字符与字节数组

        /// <summary>
        /// 对比两组数据是否相同
        /// </summary>
        /// <param name="dataA"></param>
        /// <param name="dataB"></param>
        /// <returns></returns>
        public static bool CompareByte(IEnumerable<byte> dataA, IEnumerable<byte> dataB)
        {
            // If either side is null, the result is a mismatch, even when both are null. Comparing
            // counts first settles different lengths before the element walk; Count and
            // SequenceEqual each enumerate the sequences, so they must yield the same items on
            // every pass.
            if (dataA == null || dataB == null || dataA.Count() != dataB.Count())
            {
                return false;
            }

            return dataA.SequenceEqual(dataB);
        }

        /// <summary>
        /// 转换字节数组为16进制字符串
        /// </summary>
        /// <param name="data">字节数组</param>
        /// <param name="separator">分割</param>
        /// <returns>十六进制字符串</returns>
        public static string ConvertBytesToHexString(IEnumerable<byte> data, string separator)
        {
            // Null or empty input gives an empty string instead of an exception.
            if (data.IsNullOrEmpty())
            {
                return string.Empty;
            }

            // X2 renders each byte as two uppercase hex digits, so {0x0A, 0xFF} with separator "-"
            // gives "0A-FF".
            return data.Select(s => s.ToString("X2")).StringJoin(separator);
        }

        /// <summary>
        /// 转换字节数组为16进制字符串
        /// </summary>
        /// <param name="data">字节数组</param>
        /// <param name="offset">字节偏移</param>
        /// <param name="length">字节长度</param>
        /// <param name="separator">多个类型之间的分割符</param>
        /// <returns>十六进制字符串</returns>
        public static string ConvertBytesToHexString(IEnumerable<byte> data, int offset, int length, string separator)
        {
            if (data.IsNullOrEmpty())
            {
                return String.Empty;
            }

            var temp = new List<string>();
            // Formats the bytes from offset through offset+length-1. An index past the end makes
            // ElementAt throw ArgumentOutOfRangeException. ElementAt indexes directly when data is
            // an IList<byte> and otherwise enumerates from the start for each byte.
            for (var i = offset; i < offset + length; i++)
            {
                temp.Add(data.ElementAt(i).ToString(@"X2"));
            }

            return temp.StringJoin(separator);
        }

        /// <summary>
        /// 转换字节数组为16进制字符串
        /// </summary>
        /// <param name="data">字节数组</param>
        /// <param name="mode">模式：0 连续形式；1 空格形式；2 逗号形式；</param>
        /// <returns>十六进制字符串</returns>
        public static string ConvertBytesToHexString(IEnumerable<byte> data, int mode = 0)
        {
            // mode is checked before the null test. Mode 0 joins the digits directly, mode 1 joins
            // them with spaces, and mode 2 joins them with commas and adds a 0x prefix.
            Guards.ThrowIfNot(mode >= 0 && mode <= 2);

            if (data.IsNullOrEmpty())
            {
                return string.Empty;
            }
            if (mode == 0)
            {
                var builder = new System.Text.StringBuilder();
                // Mode 0 appends each byte's two digits to one builder, so {0x0A, 0xFF} gives
                // "0AFF".
                data.ForEach(s => { builder.Append(s.ToString(@"X2")); }, false);
                return builder.ToString();
            }
            if (mode == 1)
            {
                // Mode 1 turns {0x0A, 0xFF} into "0A FF".
                return data.Select(s => s.ToString(@"X2")).StringJoin(@" ");
            }
            if (mode == 2)
            {
                // Mode 2 turns {0x0A, 0xFF} into "0x0A,0xFF", with no space after the comma.
                return data.Select(s => string.Format(@"0x{0:X2}", s)).StringJoin(@",");
            }

            return string.Empty;
        }

        /// <summary>
        /// 将字节转换为十六进制字符串
        /// </summary>
        /// <param name="data">字节数组</param>
        /// <param name="offset">字节偏移</param>
        /// <param name="length">字长度</param>
        /// <param name="mode">模式：0 连续形式；1 空格形式；2 逗号形式；</param>
        /// <returns>十六进制字符串</returns>
        public static string ConvertBytesToHexString(IEnumerable<byte> data, int offset, int length, int mode = 0)
        {
            // Unlike the overloads above, empty input and a bad range are checked through
            // Guards.ThrowIfNot instead of producing an empty string. offset + length must not
            // exceed the count, so offset 1 and length 2 on a three-byte input formats the last
            // two bytes.
            Guards.ThrowIfNot(data.HadItems(), offset >= 0, length > 0, offset + length <= data.Count(), mode >= 0 && mode <= 2);

            var temp = new List<string>();
            for (var i = offset; i < offset + length; i++)
            {
                temp.Add(data.ElementAt(i).ToString(@"X2"));
            }

            switch (mode)
            {
                case 0:
                    return temp.StringJoin(string.Empty);
                case 1:
                    return temp.StringJoin(@" ");
                case 2:
                    // The 0x prefix is added to each two-digit piece, giving the same "0x0A,0xFF"
                    // form as the mode-only overload.
                    return temp.Select(s => "0x" + s).StringJoin(@",");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// 转换形如：55 FF 00 12 的字符串至byte数组
        /// </summary>
        /// <param name="hexString">字符串</param>
        /// <param name="padLeft">不足是否补齐</param>
        /// <returns>字节数组</returns>
        public static byte[] ConvertHexStringToBytes(string hexString, bool padLeft = false)
        {
            // Only space characters are removed, so "55 FF 00 12" and "55FF0012" parse alike,
            // while tabs or line breaks stay and fail the hex parse. A string made only of spaces
            // becomes empty and returns null.
            hexString = hexString.Replace(@" ", "");
            if (string.IsNullOrEmpty(hexString))
            {
                return null;
            }

            // An odd number of digits is either padded on the left or rejected: with padLeft,
            // "ABC" becomes "0ABC" and parses to {0x0A, 0xBC}.
            if (hexString.Length % 2 != 0)
            {
                if (padLeft)
                {
                    hexString = "0" + hexString;
                }
                else
                {
                    throw new ArgumentException(@"参数长度不正确");
                }
            }

            var data = new byte[hexString.Length / 2];
            for (var index = 0; index < data.Length; index++)
            {
                // Each pair of characters is parsed in base 16, and a non-hex character makes
                // Convert.ToByte throw FormatException.
                data[index] = Convert.ToByte(hexString.Substring(index * 2, 2), 16);
            }

            return data;
        }

        /// <summary>
        /// 转换字节数组为二进制串
        /// </summary>
        /// <param name="data">字节数组</param>
        /// <param name="mode">模式：0 连续形式；1 空格形式；</param>
        /// <returns>二进制字符串</returns>
        public static string ConvertBytesToBinString(IEnumerable<byte> data, int mode = 0)
        {
            // Requires at least one byte and a mode of 0 or 1.
            Guards.ThrowIfNot(data.HadItems(), mode >= 0 && mode <= 1);

            var temp = new List<string>();
            foreach (var byt in data)
            {
                // Convert.ToString in base 2 drops leading zeros, so 5 becomes "101";
                // JoinTextString pads each piece back to 8 digits.
                temp.Add(Convert.ToString(byt, 2));
            }

            return JoinTextString(temp, mode);
        }

        /// <summary>
        /// 转换字节数组为二进制串
        /// </summary>
        /// <param name="data">字节数组</param>
        /// <param name="offset">字节偏移</param>
        /// <param name="length">字长度</param>
        /// <param name="mode">模式：0 连续形式；1 空格形式；</param>
        /// <returns>二进制字符串</returns>
        public static string ConvertBytesToBinString(IEnumerable<byte> data, int offset, int length, int mode = 0)
        {
            // Same range rule as the hex overload: offset + length must stay within the count, and
            // length must be positive.
            Guards.ThrowIfNot(data.HadItems(), offset >= 0, length > 0, offset + length <= data.Count(), mode >= 0 && mode <= 1);

            var temp = new List<string>();
            for (var i = offset; i < offset + length; i++)
            {
                temp.Add(Convert.ToString(data.ElementAt(i), 2));
            }

            return JoinTextString(temp, mode);
        }

        /// <summary>
        /// Left-pads each binary piece to 8 digits, so "101" becomes "00000101". The pieces are
        /// joined with nothing for mode 0 and with a space for mode 1; both callers limit mode to
        /// these two values.
        /// </summary>
        private static string JoinTextString(List<string> binStrings, int mode)
        {
            switch (mode)
            {
                case 0:
                    return binStrings.Select(s => s.PadLeft(8, '0')).StringJoin(string.Empty);
                case 1:
                    return binStrings.Select(s => s.PadLeft(8, '0')).StringJoin(@" ");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// 转换形如：101010101 的字符串至byte数组
        /// </summary>
        /// <param name="binString">二进制字符串</param>
        /// <param name="padLeft">不足是否补齐(至少需要8位)</param>
        /// <returns>字节数组</returns>
        public static byte[] ConvertBinStringToBytes(string binString, bool padLeft = false)
        {
            // Spaces are stripped the same way as in the hex parser, and a blank string returns
            // null.
            binString = binString.Replace(@" ", "");
            if (string.IsNullOrEmpty(binString))
            {
                return null;
            }

            if (binString.Length % 8 != 0)
            {
                if (!padLeft)
                {
                    throw new ArgumentException(@"参数长度不正确");
                }

                // remain is the number of zeros that brings the length up to a multiple of 8.
                // "1000000001" has 10 digits, so remain is 6, and the padded "0000001000000001"
                // parses to {0x02, 0x01}.
                var remain  = 8 - binString.Length % 8;
                binString   = binString.PadLeft(binString.Length + remain, '0');
            }

            var data = new byte[binString.Length / 8];
            for (var index = 0; index < data.Length; index++)
            {
                // Each 8-character group is parsed in base 2; any character other than 0 and 1
                // makes Convert.ToByte throw FormatException.
                data[index] = Convert.ToByte(binString.Substring(index * 8, 8), 2);
            }

            return data;
        }

        /// <summary>
        /// 尝试转换形如：55 FF 00 12 的字符串至byte数组
        /// </summary>
        /// <param name="hexString">字符串</param>
        /// <param name="outData">输出解析后的字节数组</param>
        /// <param name="padLeft">不足是否补齐</param>
        /// <returns>解析成功 返回true，否则false</returns>
        public static bool TryConvertHexStringToBytes(string hexString, out byte[] outData, bool padLeft = false)
        {
            try
            {
                // An empty or all-space string returns true with outData null, because the
                // converter returns null there without throwing.
                outData = ConvertHexStringToBytes(hexString, padLeft);

                return true;
            }
            catch
            {
            }

            // Any exception ends here, including FormatException for a bad digit and
            // ArgumentException for an odd length without padLeft, and is turned into false with
            // outData null.
            outData = null;
            return false;
        }

        /// <summary>
        /// 尝试转换形如：101010101 的字符串至byte数组
        /// </summary>
        /// <param name="binString">字符串</param>
        /// <param name="outData">输出解析后的字节数组</param>
        /// <param name="padLeft">不足是否补齐(至少需要8位)</param>
        /// <returns>解析成功 返回true，否则false</returns>
        public static bool TryConvertBinStringToBytes(string binString, out byte[] outData, bool padLeft = false)
        {
            try
            {
                // Same contract as the hex variant: blank input gives true with null data, while
                // parse or length errors give false.
                outData = ConvertBinStringToBytes(binString, padLeft);

                return true;
            }
            catch
            {
            }

            outData = null;
            return false;
        }

        #endregion

        #region 从数组中查找

        /// <summary>
        /// 查找指定字节在当前字节数组中的位置。
        /// </summary>
        /// <param name="srcBytes">当前字节数组。</param>
        /// <param name="searchBytes">要查找的字节。</param>
        /// <returns>若当前字节数据中包含指定的字节，则为该字节第一个匹配项的索引，如果未找到该字节，则为 -1。</returns>
        public static int IndexOf(IEnumerable<byte> srcBytes, IEnumerable<byte> searchBytes)
        {
            return IndexOf(srcBytes, 0, searchBytes);
        }

        /// <summary>
        /// 查找指定字节在当前字节数组中的位置。
        /// </summary>
        /// <param name="srcBytes">当前字节数组。</param>
        /// <param name="offset">查找起始位置。</param>
        /// <param name="searchBytes">要查找的范围。</param>
        /// <returns>若当前字节数据中包含指定的字节，则为该字节第一个匹配项的索引，如果未找到该字节，则为 -1。</returns>
        public static int IndexOf(IEnumerable<byte> srcBytes, int offset, IEnumerable<byte> searchBytes)
        {
            // The guards check for null sequences, a negative offset, and an empty source or
            // pattern before any searching.
            Guards.ThrowIfNull(srcBytes, searchBytes);
            Guards.ThrowIfNot(offset >= 0);
            Guards.ThrowIfNot(srcBytes.Count() > 0 && searchBytes.Count() > 0);

            // A pattern longer than the source cannot match, so -1 is returned without scanning.
            if (srcBytes.Count() < searchBytes.Count())
            {
                return -1;
            }

            // The last start worth trying is the source count minus the pattern count, the last
            // point where the pattern still fits. An offset beyond it skips the loop and gives -1.
            // Count and ElementAt run on every step, so the sequences must return the same items
            // on every enumeration.
            for (int i = offset; i <= srcBytes.Count() - searchBytes.Count(); i++)
            {
                // The first pattern byte is compared first, and the rest only on a hit. For source
                // {1, 2, 3, 2, 3} and pattern {2, 3}, index 1 matches both bytes and is returned.
                if (srcBytes.ElementAt(i) == searchBytes.ElementAt(0))
                {
                    // A one-byte pattern is found as soon as its single byte matches.
                    if (searchBytes.Count() == 1)
                    {
                        return i;
                    }

                    bool find = true;
                    for (int j = 1; j < searchBytes.Count(); j++)
                    {
                        if (srcBytes.ElementAt(i + j) != searchBytes.ElementAt(j))
                        {
                            find = false;
                            break;
                        }
                    }

                    if (find)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// 开始与开头的字节是否匹配
        /// </summary>
        /// <param name="srcBytes"></param>
        /// <param name="searchBytes"></param>
        /// <returns></returns>
        public static bool StartWith(byte[] srcBytes, byte[] searchBytes)
        {
            return StartWith(srcBytes, 0, searchBytes);
        }

        /// <summary>
        /// 开始与开头的字节是否匹配
        /// </summary>
        /// <param name="srcBytes">原</param>
        /// <param name="offset"></param>
        /// <param name="searchBytes">查找</param>
        /// <returns></returns>
        public static bool StartWith(byte[] srcBytes, int offset, byte[] searchBytes)
        {
            // Every invalid input gives false instead of throwing: a null or empty array, a
            // negative offset, or a pattern that runs past the end. So {1, 2, 3} with offset 2 and
            // pattern {3, 4} is false without reading past the array.
            if (srcBytes == null || searchBytes == null || srcBytes.Length == 0 || searchBytes.Length == 0 || offset < 0 ||
                srcBytes.Length < offset + searchBytes.Length)
            {
                return false;
            }

            for (int i = 0; i < searchBytes.Length; i++)
            {
                if (srcBytes[offset + i] != searchBytes[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 开始与开头的字节是否匹配
        /// </summary>
        /// <param name="srcBytes"></param>
        /// <param name="searchBytes"></param>
        /// <returns></returns>
        public static bool StartWith(List<byte> srcBytes, byte[] searchBytes)
        {
            // The list is copied to an array and checked from index 0.
            return StartWith(srcBytes.ToArray(), searchBytes);
        }

        #endregion

        #region 将数组中的所有字段设置为指定值

        /// <summary>
        /// 数据填充，类似C的memset
        /// </summary>
        /// <param name="buffer">目标数组</param>
        /// <param name="offset">填充起始位置</param>
        /// <param name="count">填充数量</param>
        /// <param name="value">数据值</param>
        public static void Memset(byte[] buffer, int offset, int count, byte value)
        {
            // The filled range offset..offset+count-1 must lie inside a non-empty buffer. A count
            // of 0 or less leaves the loop empty, so nothing is written.
            Guards.ThrowIfNot(buffer.HadItems() && offset >= 0 && offset + count <= buffer.Length);
            for (var i = offset; i < offset + count; i++)
            {
                buffer[i] = value;
            }
        }

        #endregion

        #region 按Bit位操作

        /// <summary>
        /// 获取按位主机字节序[Int32]
        /// </summary>
        /// <param name="srcData">原始数据</param>
        /// <param name="offset">起起位偏移量</param>
        /// <param name="bitLen"></param>
        /// <param name="reverse">大小端字节序，true: 小端模式（LSB，最低有效位在最低地址），false: 大端模式（MSB，最高有效位在最低地址）</param>
        /// <returns>获取的字节序</returns>
        public static Int32 GetBitVal_Int32(byte[] srcData, int offset, int bitLen, bool reverse)
        {
            // offset counts bits across the whole buffer: offset 11 means byte 1, bit 3, where bit
            // 0 is the byte's most significant bit. len is the number of bytes the field touches.
            // iBitOffset + bitLen must fit in the 4-byte buffer, or the copy below gets a negative
            // index and throws.
            var iByteOffset = (int)System.Math.Floor(offset / 8.0);
            var iBitOffset  = offset % 8;
            var result      = 0;
            var destData    = System.BitConverter.GetBytes(result);
            var len         = (int)System.Math.Ceiling((iBitOffset + bitLen) / 8.0);

            // This branch treats the covered bytes as one big-endian number. It puts them at the
            // end of the buffer, replaces the bits before the field with copies of its first bit,
            // reverses the buffer for BitConverter, and shifts out the rightSkip bits after the
            // field.
            if (reverse)
            {
                // rightSkip is the number of bits in the last covered byte that come after the
                // field.
                var rightSkip = (len * 8) - (iBitOffset + bitLen);

                System.Array.Copy(srcData, iByteOffset, destData, destData.Length - len, len);
                // The field's first bit is its sign. When it is set, the unused high bytes become
                // 0xFF and the iBitOffset bits before the field in its first byte are set, so the
                // value is sign-extended.
                if ((srcData[iByteOffset] & (1 << (7 - iBitOffset))) != 0)
                {
                    for (var i = 0; i < destData.Length - len; i++)
                    {
                        destData[i] = 0xFF;
                    }

                    if (iBitOffset > 0)
                    {
                        var rr          = 8 - iBitOffset;
                        var leftOff     = (0xFF >> rr) << rr;
                        destData[destData.Length - len] = (byte)(destData[destData.Length - len] | leftOff);
                    }
                }
                else if (iBitOffset > 0)
                {
                    // For a non-negative field, only the bits before the field in its first byte
                    // need clearing, because the high bytes are already zero.
                    destData[destData.Length - len] = (byte)(destData[destData.Length - len] & 0xFF >> iBitOffset);
                }

                System.Array.Reverse(destData);
                result = System.BitConverter.ToInt32(destData, 0);
                if (rightSkip > 0)
                {
                    // int's >> keeps the sign. Example: bytes {0x1A, 0xC0}, offset 3, bitLen 7
                    // give len 2 and rightSkip 6. The sign bit is set, so the buffer becomes FF FF
                    // FA C0, which reads as -1344 after reversing. Shifting by 6 gives -21, the
                    // 7-bit field 1101011 read as two's complement.
                    result = result >> rightSkip;
                }
            }
            else
            {
                // This branch keeps the covered bytes in buffer order at the low end of a
                // little-endian buffer and clears the top iBitOffset bits of the first one. It
                // fills the unused high bytes with 0xFF when bit 7 - iBitOffset of the last
                // covered byte is set, and applies no shift.
                System.Array.Copy(srcData, iByteOffset, destData, 0, len);
                if (iBitOffset > 0)
                {
                    destData[0] = (byte)(destData[0] & 0xFF >> iBitOffset);
                }

                if ((srcData[iByteOffset + len - 1] & (1 << (7 - iBitOffset))) != 0)
                {
                    for (var i = len; i < destData.Length; i++)
                    {
                        destData[i] = 0xFF;
                    }
                }

                result = System.BitConverter.ToInt32(destData, 0);
            }

            return result;
        }

        /// <summary>
        /// 获取按位主机字节序[Int64]
        /// </summary>
        /// <param name="srcData">原始数据</param>
        /// <param name="offset">位偏移量</param>
        /// <param name="bitLen"></param>
        /// <param name="reverse">大小端字节序，true: 小端模式（LSB，最低有效位在最低地址），false: 大端模式（MSB，最高有效位在最低地址）</param>
        /// <returns>获取的字节序</returns>
        public static Int64 GetBitVal_Int64(byte[] srcData, int offset, int bitLen, bool reverse)
        {
            // Same steps as GetBitVal_Int32 on an 8-byte buffer, so iBitOffset + bitLen may reach
            // 64, and the shift on long also keeps the sign.
            var iByteOffset = (int)System.Math.Floor(offset / 8.0);
            var iBitOffset  = offset % 8;
            var result      = 0L;
            var destData    = System.BitConverter.GetBytes(result);
            var len         = (int)System.Math.Ceiling((iBitOffset + bitLen) / 8.0);

            if (reverse)
            {
                var rightSkip = (len * 8) - (iBitOffset + bitLen);

                System.Array.Copy(srcData, iByteOffset, destData, destData.Length - len, len);
                // The field's first bit decides whether the high bytes and the bits before the
                // field are filled with ones.
                if ((srcData[iByteOffset] & (1 << (7 - iBitOffset))) != 0)
                {
                    for (var i = 0; i < destData.Length - len; i++)
                    {
                        destData[i] = 0xFF;
                    }

                    if (iBitOffset > 0)
                    {
                        var rr          = 8 - iBitOffset;
                        var leftOff     = (0xFF >> rr) << rr;
                        destData[destData.Length - len] = (byte)(destData[destData.Length - len] | leftOff);
                    }
                }
                else if (iBitOffset > 0)
                {
                    destData[destData.Length - len] = (byte)(destData[destData.Length - len] & 0xFF >> iBitOffset);
                }

                System.Array.Reverse(destData);
                result = System.BitConverter.ToInt64(destData, 0);
                if (rightSkip > 0)
                {
                    result = result >> rightSkip;
                }
            }
            else
            {
                // Same byte-order handling as the Int32 reader's second branch, widened to eight
                // bytes.
                System.Array.Copy(srcData, iByteOffset, destData, 0, len);
                if (iBitOffset > 0)
                {
                    destData[0] = (byte)(destData[0] & 0xFF >> iBitOffset);
                }

                if ((srcData[iByteOffset + len - 1] & (1 << (7 - iBitOffset))) != 0)
                {
                    for (var i = len; i < destData.Length; i++)
                    {
                        destData[i] = 0xFF;
                    }
                }

                result = System.BitConverter.ToInt64(destData, 0);
            }

            return result;
        }

        /// <summary>
        /// 获取按位主机字节序[UInt32]
        /// </summary>
        /// <param name="srcData">原始数据</param>
        /// <param name="offset">起起位偏移量</param>
        /// <param name="bitLen"></param>
        /// <param name="reverse">大小端字节序，true: 小端模式（LSB，最低有效位在最低地址），false: 大端模式（MSB，最高有效位在最低地址）</param>
        /// <returns>获取的字节序</returns>
        public static UInt32 GetBitVal_UInt32(byte[] srcData, int offset, int bitLen, bool reverse)
        {
            var iByteOffset = (int)System.Math.Floor(offset / 8.0);
            var iBitOffset  = offset % 8;
            var result      = 0u;
            var destData    = System.BitConverter.GetBytes(result);
            var len         = (int)System.Math.Ceiling((iBitOffset + bitLen) / 8.0);

            // Unsigned reads skip sign extension: the bits before the field are always cleared,
            // and the final shift on uint fills with zeros.
            if (reverse)
            {
                var rightSkip = (len * 8) - (iBitOffset + bitLen);

                System.Array.Copy(srcData, iByteOffset, destData, destData.Length - len, len);
                if (iBitOffset > 0)
                {
                    destData[destData.Length - len] = (byte)(destData[destData.Length - len] & 0xFF >> iBitOffset);
                }

                System.Array.Reverse(destData);
                result = System.BitConverter.ToUInt32(destData, 0);
                if (rightSkip > 0)
                {
                    // Example: bytes {0xAB, 0xCD}, offset 4, bitLen 8 give len 2 and rightSkip 4.
                    // After masking the buffer is 00 00 0B CD, which reads as 0x0BCD and shifts to
                    // 0xBC: the low nibble of 0xAB followed by the high nibble of 0xCD.
                    result = result >> rightSkip;
                }
            }
            else
            {
                // This branch copies the covered bytes to the low end unchanged and applies
                // neither mask nor shift.
                System.Array.Copy(srcData, iByteOffset, destData, 0, len);
                result = System.BitConverter.ToUInt32(destData, 0);
            }

            return result;
        }

        /// <summary>
        /// 获取按位主机字节序[UInt64]
        /// </summary>
        /// <param name="srcData">原始数据</param>
        /// <param name="offset">起起位偏移量</param>
        /// <param name="bitLen"></param>
        /// <param name="reverse">大小端字节序，true: 小端模式（LSB，最低有效位在最低地址），false: 大端模式（MSB，最高有效位在最低地址）</param>
        /// <returns>获取的字节序</returns>
        public static UInt64 GetBitVal_UInt64(byte[] srcData, int offset, int bitLen, bool reverse)
        {
            var iByteOffset = (int)System.Math.Floor(offset / 8.0);
            var iBitOffset  = offset % 8;
            var result      = 0uL;
            var destData    = System.BitConverter.GetBytes(result);
            var len         = (int)System.Math.Ceiling((iBitOffset + bitLen) / 8.0);

            // Same steps as the UInt32 reader on an 8-byte buffer, so iBitOffset + bitLen may
            // reach 64.
            if (reverse)
            {
                var rightSkip = (len * 8) - (iBitOffset + bitLen);

                System.Array.Copy(srcData, iByteOffset, destData, destData.Length - len, len);
                if (iBitOffset > 0)
                {
                    destData[destData.Length - len] = (byte)(destData[destData.Length - len] & 0xFF >> iBitOffset);
                }

                System.Array.Reverse(destData);
                result = System.BitConverter.ToUInt64(destData, 0);
                if (rightSkip > 0)
                {
                    result = result >> rightSkip;
                }
            }
            else
            {
                // As in the UInt32 reader, the covered bytes are copied to the low end and decoded
                // without masking or shifting.
                System.Array.Copy(srcData, iByteOffset, destData, 0, len);
                result = System.BitConverter.ToUInt64(destData, 0);
            }

            return result;
        }

        /// <summary>
        /// 将指定的值设定到按位主机的字节序[Int32]中
        /// </summary>
        /// <param name="destData">被设置的数据</param>
        /// <param name="offset">起始位偏移量</param>
        /// <param name="bitLen"></param>
        /// <param name="value">设置的字节序</param>
        /// <param name="reverse">大小端字节序，true: 小端模式（LSB，最低有效位在最低地址），false: 大端模式（MSB，最高有效位在最低地址）</param>
        public static void SetBitVal_Int32(byte[] destData, int offset, int bitLen, Int32 value, bool reverse)
        {
            // Uses the same offset split as the readers. size is the number of bytes the field
            // touches, and rightSkip is the number of bits left unused at the end of the last one.
            var iByteOffset = (int)System.Math.Floor(offset / 8.0);
            var iBitOffset  = offset % 8;
            var size        = (int)System.Math.Ceiling((iBitOffset + bitLen) / 8.0);
            var rightSkip   = (size * 8) - (iBitOffset + bitLen);

            if (rightSkip > 0)
            {
                // Shifting left by rightSkip lines the field's last bit up with the end of the
                // last covered byte, so after reversal the field sits in the last size bytes of
                // objData.
                value = value << rightSkip;
            }

            var objData = System.BitConverter.GetBytes(value);
            if (reverse)
            {
                // objData is now in big-endian order; its last size bytes map onto destData from
                // iByteOffset to iByteOffset + size - 1.
                System.Array.Reverse(objData);
                var s = 0;
                if (iBitOffset > 0)
                {
                    var rr = 8 - iBitOffset;
                    // The first byte keeps the destination bits before the field (and after it,
                    // when the field ends in this byte) and takes the field's bits from the value.
                    destData[iByteOffset]   = (byte)(destData[iByteOffset] & (0xFF >> rr << rr | (size == 1 ? 0xFF >> (8 - rightSkip) : 0)) | objData[objData.Length - size] & 0xFF >> iBitOffset);
                    // s marks the first byte as already written, so the whole-byte copy and the
                    // tail merge start after it.
                    s                       = 1;
                }

                // Copies the bytes the field fills completely. floor((iBitOffset + bitLen) / 8)
                // counts the bytes that end on a full boundary, minus the merged first byte, and
                // Max keeps the count from going negative when the field fits in one byte.
                System.Array.Copy(objData, objData.Length - size + s, destData, iByteOffset + s, System.Math.Max(0, (int)System.Math.Floor((iBitOffset + bitLen) / 8.0) - s));
                if (rightSkip > 0 && size > s)
                {
                    var rr = 8 - rightSkip;
                    // The last, partial byte keeps its low rightSkip bits from destData and takes
                    // the rest from the value. Example: dest {0x00, 0x00}, offset 4, bitLen 8,
                    // value 0xBC give size 2 and rightSkip 4, and objData is 00 00 0B C0. The
                    // first byte gets 0x0B, nothing is copied whole, and the last byte gets 0xC0.
                    // The result {0x0B, 0xC0} reads back as 0xBC through GetBitVal_UInt32.
                    destData[iByteOffset + size - 1] = (byte)(destData[iByteOffset + size - 1] & 0xFF >> rr | (objData[objData.Length - 1] >> rightSkip) << rightSkip);
                }
            }
            else
            {
                // This branch writes whole bytes: the first size bytes of the shifted value, in
                // BitConverter order, go to iByteOffset and replace every bit in those bytes.
                System.Array.Copy(objData, 0, destData, iByteOffset, size);
            }
        }

        /// <summary>
        /// 将指定的值设定到按位主机的字节序[UInt32]中
        /// </summary>
        /// <param name="destData">被设置的数据</param>
        /// <param name="offset">起始位偏移量</param>
        /// <param name="bitLen"></param>
        /// <param name="value">设置的字节序</param>
        /// <param name="reverse">大小端字节序，true: 小端模式（LSB，最低有效位在最低地址），false: 大端模式（MSB，最高有效位在最低地址）</param>
        public static void SetBitVal_UInt32(byte[] destData, int offset, int bitLen, UInt32 value, bool reverse)
        {
            // Same steps as SetBitVal_Int32 with an unsigned value. Value bits above bitLen are
            // cut off by the first-byte mask or fall outside the last size bytes of objData.
            var iByteOffset = (int)System.Math.Floor(offset / 8.0);
            var iBitOffset  = offset % 8;
            var size        = (int)System.Math.Ceiling((iBitOffset + bitLen) / 8.0);
            var rightSkip   = (size * 8) - (iBitOffset + bitLen);

            if (rightSkip > 0)
            {
                value = value << rightSkip;
            }

            var objData = System.BitConverter.GetBytes(value);
            if (reverse)
            {
                System.Array.Reverse(objData);
                var s = 0;
                if (iBitOffset > 0)
                {
                    var rr = 8 - iBitOffset;
                    destData[iByteOffset]   = (byte)(destData[iByteOffset] & (0xFF >> rr << rr | (size == 1 ? 0xFF >> (8 - rightSkip) : 0)) | objData[objData.Length - size] & 0xFF >> iBitOffset);
                    s                       = 1;
                }

                // Full bytes of the field are copied exactly as in the Int32 writer.
                System.Array.Copy(objData, objData.Length - size + s, destData, iByteOffset + s, System.Math.Max(0, (int)System.Math.Floor((iBitOffset + bitLen) / 8.0) - s));
                if (rightSkip > 0 && size > s)
                {
                    var rr = 8 - rightSkip;
                    destData[iByteOffset + size - 1] = (byte)(destData[iByteOffset + size - 1] & 0xFF >> rr | (objData[objData.Length - 1] >> rightSkip) << rightSkip);
                }
            }
            else
            {
                System.Array.Copy(objData, 0, destData, iByteOffset, size);
            }
        }

        /// <summary>
        /// 将指定的值设定到按位主机的字节序[UInt64]中
        /// </summary>
        /// <param name="destData">被设置的数据</param>
        /// <param name="offset">起始位偏移量</param>
        /// <param name="bitLen"></param>
        /// <param name="value">设置的字节序</param>
        /// <param name="reverse">大小端字节序，true: 小端模式（LSB，最低有效位在最低地址），false: 大端模式（MSB，最高有效位在最低地址）</param>
        public static void SetBitVal_UInt64(byte[] destData, int offset, int bitLen, UInt64 value, bool reverse)
        {
            // Same steps on an 8-byte value, so iBitOffset + bitLen may reach 64.
            var iByteOffset = (int)System.Math.Floor(offset / 8.0);
            var iBitOffset  = offset % 8;
            var size        = (int)System.Math.Ceiling((iBitOffset + bitLen) / 8.0);
            var rightSkip   = (size * 8) - (iBitOffset + bitLen);

            if (rightSkip > 0)
            {
                value = value << rightSkip;
            }

            var objData = System.BitConverter.GetBytes(value);
            if (reverse)
            {
                System.Array.Reverse(objData);
                var s = 0;
                if (iBitOffset > 0)
                {
                    var rr = 8 - iBitOffset;
                    destData[iByteOffset]   = (byte)(destData[iByteOffset] & (0xFF >> rr << rr | (size == 1 ? 0xFF >> (8 - rightSkip) : 0)) | objData[objData.Length - size] & 0xFF >> iBitOffset);
                    s                       = 1;
                }

                System.Array.Copy(objData, objData.Length - size + s, destData, iByteOffset + s, System.Math.Max(0, (int)System.Math.Floor((iBitOffset + bitLen) / 8.0) - s));
                if (rightSkip > 0 && size > s)
                {
                    var rr = 8 - rightSkip;
                    // The tail merge keeps the destination's bits after the field, as in the
                    // 32-bit writers.
                    destData[iByteOffset + size - 1] = (byte)(destData[iByteOffset + size - 1] & 0xFF >> rr | (objData[objData.Length - 1] >> rightSkip) << rightSkip);
                }
            }
            else
            {
                System.Array.Copy(objData, 0, destData, iByteOffset, size);
            }
        }

        #endregion

        #region 固定长度内容设置

        /// <summary>
        /// 设置固定长度的值到指定数组中
        /// </summary>
        /// <param name="buffer">缓冲区</param>
        /// <param name="offset">偏移量</param>
        /// <param name="value">设置值</param>
        /// <param name="reverse">是否反转顺序，小数端</param>
        public static void SetBytes_Int32(byte[] buffer, int offset, Int32 value, bool reverse)
        {
            // reverse flips BitConverter's order, so on a little-endian host 0x01020304 is written
            // as 01 02 03 04. The four bytes overwrite buffer from offset to offset+3, and
            // Array.Copy throws if fewer than 4 bytes remain.
            var byteVal = CgBitConverter.GetBytes(value, reverse);
            System.Array.Copy(byteVal, 0, buffer, offset, byteVal.Length);
        }

        #endregion
    }
}
