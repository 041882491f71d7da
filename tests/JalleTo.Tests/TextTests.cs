/*
 * Checks that the JSON and XML serializers round-trip simple objects including Chinese text, and
 * spot-checks StringHelper, DateTimeHelper and SystemHelper on fixed inputs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JalleTo;
using Xunit;

namespace JalleTo.Tests
{
    public class TextTests
    {
        public class Item
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public void JsonEnginesRoundTrip()
        {
            var items = new List<Item> { new Item { Name = "中文", Count = 3 } };
            // Both IJsonConvert implementations must restore the list with its Chinese name
            // intact.
            foreach (IJsonConvert engine in new IJsonConvert[] { JsonEngine.Instance, new JsonController() })
            {
                var back = engine.Deserialize<List<Item>>(engine.Serialize(items));
                Assert.Equal("中文", back[0].Name);
                Assert.Equal(3, back[0].Count);
            }
            Assert.Equal(3, JsonHelper.Deserialize<Item>(JsonHelper.Serialize(items[0])).Count);
        }

        [Fact]
        public void XmlSavesAndLoads()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            XmlEngine.Save(file, new Item { Name = "x", Count = 2 });
            Assert.Equal(2, XmlEngine.Load<Item>(file).Count);
            File.Delete(file);
            Assert.Equal("y", XmlEngine.Deserialize<Item>(XmlEngine.Serialize(new Item { Name = "y" })).Name);
            // The file was deleted above, so loading it throws FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => XmlEngine.Load<Item>(file));
            Assert.Throws<ArgumentNullException>(() => XmlEngine.Serialize<Item>(null));
        }

        [Fact]
        public void StringHelpersFormatAndParse()
        {
            Assert.Equal(DayOfWeek.Friday, StringHelper.EnumParse<DayOfWeek>("Friday"));
            // 1536 bytes is 1536 / 1024 = 1.5, printed with one decimal and a KB unit.
            Assert.Equal("1.5 KB", StringHelper.GetSizeString(1536));
            Assert.True(StringHelper.IsEmail("a@b.com"));
            // "x" is absent and "de" starts at index 4 in "abc def".
            Assert.Equal(4, StringHelper.IndexOfAny("abc def", new[] { "x", "de" }, 0));
            Assert.Equal(48, StringHelper.LogId.Length);
            Assert.True(StringHelper.IsContainChinese("a中"));
            Assert.Equal("现在是北京时间：十点半", StringHelper.TimeToBroadcastText(new DateTime(2024, 1, 1, 10, 30, 0)));
            // int is not an enum type, so EnumParse rejects it with ArgumentException.
            Assert.Throws<ArgumentException>(() => StringHelper.EnumParse<int>("1"));
        }

        [Fact]
        public void RandomStringsDoNotRepeat()
        {
            var ids = new HashSet<string>();
            // Two hundred thousand 10-character strings must all be distinct, since HashSet.Add
            // returns false on a repeat.
            for (int i = 0; i < 200000; i++)
            {
                Assert.True(ids.Add(StringHelper.RandomString(10)));
            }
        }

        [Fact]
        public void SystemAndDateHelpers()
        {
            // The Sunday gives 7 and the next day, a Monday, gives 1, so weeks run from Monday 1
            // to Sunday 7, unlike DayOfWeek where Sunday is 0.
            Assert.Equal(7, DateTimeHelper.GetDayOfWeek(new DateTime(2024, 1, 7)));
            Assert.Equal(1, DateTimeHelper.GetDayOfWeek(new DateTime(2024, 1, 8)));
            // A dotted IPv4 string passes and free text fails.
            Assert.True(SystemHelper.IsIPAddress("127.0.0.1"));
            Assert.False(SystemHelper.IsIPAddress("not an address"));
        }
    }
}
