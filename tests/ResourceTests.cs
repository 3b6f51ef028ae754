/*
 * Checks that every /UsbCharge;component/ path named in the src tree's .cs and .xaml files is in
 * UsbCharge.g.resources, and that no Properties.Resources string is empty.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace UsbCharge.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void EveryResourceTheWindowsLoadIsInTheAssembly()
        {
            Assembly program = typeof(H_Log).Assembly;
            // The src folder is reached four levels up from the test's output folder.
            string src = Path.GetFullPath(Path.Combine(System.AppContext.BaseDirectory, "../../../../src"));
            var named = Directory.GetFiles(src, "*.*", SearchOption.AllDirectories)
                .Where(f => (f.EndsWith(".cs") || f.EndsWith(".xaml")) && !f.Contains("/obj/"))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "/UsbCharge;component/([^\"]+)").Select(m => m.Groups[1].Value))
                .Select(p => Regex.Replace(p.ToLowerInvariant(), @"\.xaml$", ".baml"))
                .Distinct().ToList();

            using (var reader = new ResourceReader(program.GetManifestResourceStream("UsbCharge.g.resources")))
            {
                var held = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();
                // Each named path is lowercased with .xaml turned into .baml, so Main.xaml is
                // looked for as main.baml; Except keeps any path that has no such key.
                Assert.Empty(named.Except(held));
            }
            foreach (PropertyInfo text in typeof(UsbCharge.Properties.Resources).GetProperties().Where(p => p.PropertyType == typeof(string)))
            {
                // The property's name is the failure message, which shows which string is empty.
                Assert.False(string.IsNullOrEmpty((string)text.GetValue(null)), text.Name);
            }
        }
    }
}
