/*
 * Keeps an INI file in memory as section-to-key-to-value maps, loaded once by the constructor.
 * GetValue reads only that memory, so later outside edits to the file are not seen. SetValue
 * updates the map and then rewrites the whole file from it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace AppStore.config
{
    /// <summary>
    /// ini 配置文件类，只支持读对
    /// </summary>
    public class IniFile
    {
        private readonly string _filePath;
        private readonly Dictionary<string, Dictionary<string, string>> _sections;

        public IniFile(string filePath)
        {
            _filePath = filePath;
            // Section names, and the key maps made below, compare ignoring case, so [Main] and
            // [main] share one map.
            _sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            Load();
        }

        /// <summary>
        /// 读取 INI 文件
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetValue(string section, string key)
        {
            if (_sections.TryGetValue(section, out var sectionData) &&
                sectionData.TryGetValue(key, out var value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// 写入 INI 文件
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetValue(string section, string key, string value)
        {
            if (!_sections.TryGetValue(section, out var sectionData))
            {
                sectionData = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                _sections[section] = sectionData;
            }
            sectionData[key] = value;
            // Each call rewrites the entire file, so setting many values means many full writes.
            Save();
        }

        private void Load()
        {
            if (File.Exists(_filePath))
            {
                string currentSection = null;
                foreach (var line in File.ReadAllLines(_filePath))
                {
                    // Lines are not trimmed, so an indented header like '  [a]' is not taken as a
                    // section and the lines after it stay in the previous section.
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        currentSection = line.Substring(1, line.Length - 2);
                    }
                    else if (!string.IsNullOrWhiteSpace(line) && !line.StartsWith(";") && currentSection != null)
                    {
                        // Splitting at the first '=' keeps any later ones in the value: 'url=a=b'
                        // gives key 'url' and value 'a=b'.
                        var parts = line.Split(new[] { '=' }, 2);
                        if (parts.Length == 2)
                        {
                            var key = parts[0].Trim();
                            var value = parts[1].Trim();
                            if (!_sections.TryGetValue(currentSection, out var sectionData))
                            {
                                sectionData = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                                _sections[currentSection] = sectionData;
                            }
                            // A repeated key in a section overwrites the earlier one, so the last
                            // occurrence wins.
                            sectionData[key] = value;
                        }
                    }
                }
            }
        }

        private void Save()
        {
            // StreamWriter replaces the file, so comments and original spacing are lost; a blank
            // line follows each section.
            using (var writer = new StreamWriter(_filePath))
            {
                foreach (var section in _sections)
                {
                    writer.WriteLine($"[{section.Key}]");
                    foreach (var kvp in section.Value)
                    {
                        writer.WriteLine($"{kvp.Key}={kvp.Value}");
                    }
                    writer.WriteLine();
                }
            }
        }
    }
}
