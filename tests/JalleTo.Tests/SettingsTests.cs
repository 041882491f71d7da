/*
 * Saves AppSettings and UISettings values to an ini path, reloads them in a new instance and
 * checks stored values, defaults and change reporting, each test in its own temp folder.
 */
using System;
using System.IO;
using JalleTo;
using Xunit;

namespace JalleTo.Tests
{
    public class SettingsTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "jt-settings-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The folder exists only if a test or a save created it, so it is checked first.
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        [Fact]
        public void AppSettingsSaveAndReloadValues()
        {
            var file = Path.Combine(_dir, "config.ini");
            var settings = new AppSettings();
            settings.Init(file);
            settings.FontSize = 20;
            settings.AddOrUpdateValue(typeof(SettingsTests), "Mode", DayOfWeek.Monday, true);

            var reloaded = new AppSettings();
            reloaded.Init(file);
            Assert.Equal(20, reloaded.FontSize);
            // FontName was never set, so the reload yields its default.
            Assert.Equal("方正屏显雅宋简体", reloaded.FontName);
            Assert.Equal(DayOfWeek.Monday, reloaded.GetValueOrDefault(typeof(SettingsTests), "Mode", DayOfWeek.Sunday));
            // Storing the value already held reports false; a changed value reports true.
            Assert.False(reloaded.AddOrUpdateValue("FontSize", 20));
            Assert.True(reloaded.AddOrUpdateValue("FontSize", 21));
        }

        [Fact]
        public void UISettingsSaveAndReloadValues()
        {
            // The ui subfolder is not created here, so saving must create it.
            var file = Path.Combine(_dir, "ui", "uiconfig.ini");
            var settings = new UISettings();
            settings.Init(file);
            Assert.Equal("", settings.GetValueOrDefault(typeof(SettingsTests), "grid", ""));
            Assert.True(settings.AddOrUpdateValue(typeof(SettingsTests), "grid", "[\"100\"]", true));

            var reloaded = new UISettings();
            reloaded.Init(file);
            Assert.Equal("[\"100\"]", reloaded.GetValueOrDefault(typeof(SettingsTests), "grid", ""));
            // The stored text is not a number, so the int default 5 comes back.
            Assert.Equal(5, reloaded.GetValueOrDefault(typeof(SettingsTests), "grid", 5));
        }

        [Fact]
        public void ABrokenSettingsFileGivesDefaults()
        {
            var file = Path.Combine(_dir, "uiconfig.ini");
            Directory.CreateDirectory(_dir);
            File.WriteAllText(file, "{ not json");
            var settings = new UISettings();
            settings.Init(file);
            // Unparsable JSON gives defaults instead of throwing from Init.
            Assert.Equal("x", settings.GetValueOrDefault("key", "x"));
        }
    }
}
