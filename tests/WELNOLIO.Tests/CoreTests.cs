/*
 * Exercises the configuration loader, parameter values, CRC, block files, language lookup and the
 * running average, using real files in temporary directories. TestFiles encodes the input files
 * the way the program stores them. Most tests therefore create a fresh directory, write a
 * parameter configuration with its language file, and load it into a TData. The tests rely on file
 * names built from type, class and version, and on the exact exception messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace WELNOLIO.Tests
{
    /// <summary>Writes encoded files the way the program's configuration files are stored.</summary>
    static class TestFiles
    {
        /// <summary>
        /// Every call creates a new unique directory under the temp path, so tests never share
        /// files. The directories are not deleted.
        /// </summary>
        public static string Dir()
        {
            string d = Path.Combine(Path.GetTempPath(), "welnolio-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        public static void WriteEncoded(string path, string text)
        {
            string s = new EncoderDecoder().Encode(text);
            byte[] b = new byte[s.Length];
            // Each char of the encoded string becomes one byte holding its low 8 bits. ReadDecoded
            // passes those bytes and their count back to Decode.
            for (int i = 0; i < s.Length; i++) b[i] = (byte)s[i];
            File.WriteAllBytes(path, b);
        }

        public static string ReadDecoded(string path)
        {
            byte[] b = File.ReadAllBytes(path);
            return new EncoderDecoder().Decode(b, b.Length);
        }

        /// <summary>Parameter configuration of class 5100, version 142, and its _Default language file.</summary>
        public static string WriteParameterConfig(string dir)
        {
            // "Default" is the base name. The extension ".cp51_142" comes from class 5100 and
            // version 142, and the language file adds "_Default".
            string fname = Path.Combine(dir, "Default");
            // The header gives type, class and version. The tests read "#$10;Group" as a COMMENT
            // entry. For the "#" entries they read the fields as number, address, minimum, maximum
            // and unit, with level as the last field.
            WriteEncoded(fname + ".cp51_142",
                "[type]:=2\n[devver]:=5100\n[ver]:=142" +
                "\n#$10;Group" +
                "\n#1.01;0x20;0;100;V;2;10;0;1" +
                "\n#1.02;0x22;0;1;;7;1;0;1" +
                "\n#1.03;0x24;-5;5;A;1;1;0;1000");
            // Language lines "!number;Name;Description" supply names. Entry 1.03 has no
            // description.
            WriteEncoded(fname + ".cp51_142_Default",
                "[type]:=2\n[devver]:=5100\n[ver]:=142" +
                "\n!1.01;Voltage;Supply voltage\n!1.02;Enable;Enable switch\n!1.03;Current");
            return fname;
        }
    }

    public class ConfigTests
    {
        [Fact]
        public void LoadNewConfig_ReadsEntriesAndNamesFromTheLanguageFile()
        {
            string fname = TestFiles.WriteParameterConfig(TestFiles.Dir());
            TData d = new TData();
            // the class is rounded to hundreds for the file name: 5149 is 5100
            d.LoadNewConfig(fname, 2, 5149, 142, "Default");

            Assert.True(d.ConfigLoaded);
            // Four entries: the group comment plus the three parameters, kept in file order.
            Assert.Equal(4, d.Count);
            Assert.Equal((int)TVariable.par_type.COMMENT, d[0].Type);
            Assert.Equal("Voltage", d[1].Name);
            Assert.Equal("Supply voltage", d[1].Description);
            Assert.Equal(0x20, d[1].address);
            Assert.Equal(100, d[1].Max);
            Assert.Equal("V", d[1].Unit);
            // INTEGER with a minimum of 0 or more is a boolean
            Assert.Equal((int)TVariable.par_type.BOOLEAN, d[2].Type);
            Assert.Equal((int)TVariable.par_type.INT, d[3].Type);
            Assert.Equal(-5, d[3].Min);
            Assert.Equal(1000, d[3].Level);
            // The address bounds come from the parameter entries, 0x20 to 0x24.
            Assert.Equal(0x20, d.min_address);
            Assert.Equal(0x24, d.max_address);
        }

        [Fact]
        public void LoadNewConfig_RefusesAnotherVersionAndNamesTheMissingFile()
        {
            string fname = TestFiles.WriteParameterConfig(TestFiles.Dir());
            TData d = new TData();
            // The missing file is reported by its full name, and fileName keeps that name for the
            // caller.
            Assert.Throws<FileNotFoundException>(() => d.LoadNewConfig(fname, 2, 5100, 143, "Default"));
            Assert.Equal(fname + ".cp51_143", d.fileName);

            // The copy makes the version-143 file exist while its header still says 142, so
            // loading now fails on the header check.
            File.Copy(fname + ".cp51_142", fname + ".cp51_143");
            Exception e = Assert.Throws<Exception>(() => d.LoadNewConfig(fname, 2, 5100, 143, "Default"));
            Assert.Equal("Version is not matching", e.Message);
        }

        [Fact]
        public void SaveData_LoadData_RoundTripAndVersionMismatch()
        {
            string dir = TestFiles.Dir();
            string fname = TestFiles.WriteParameterConfig(dir);
            TData d = new TData();
            d.LoadNewConfig(fname, 2, 5100, 142, "Default");
            // Entry 1.01 has a scaling factor of 10, so "12.5" is stored as 125. SaveData writes
            // it back with four decimals.
            d[1].Value = "12.5";
            d[2].Value = "1";
            d[3].Value = "-3";
            string data = Path.Combine(dir, "pars.txt");
            d.SaveData(data);
            Assert.Contains(":1.01;12.5000", TestFiles.ReadDecoded(data));

            TData e = new TData();
            e.LoadNewConfig(fname, 2, 5100, 142, "Default");
            // Reading the data into a freshly configured TData recovers the same fixed-point
            // values.
            e.LoadData(data, 2, 5100, 142, false);
            Assert.True(e.DataLoaded);
            Assert.Equal(125, e[1].ValueFixedPoint);
            Assert.Equal("1", e[2].Value.Trim());
            Assert.Equal("-3", e[3].Value.Trim());

            TData other = new TData();
            // The data file's header says version 142, so asking for 143 is refused even on a
            // TData with no configuration loaded.
            Exception ex = Assert.Throws<Exception>(() => other.LoadData(data, 2, 5100, 143, false));
            Assert.Equal("Version is not matching", ex.Message);
        }

        [Fact]
        public void CalcCRC_OverTheAddressRange_AndMissingAddress()
        {
            string fname = TestFiles.WriteParameterConfig(TestFiles.Dir());
            TData d = new TData();
            d.LoadNewConfig(fname, 2, 5100, 142, "Default");
            d[1].ValueFixedPoint = 0x1234;
            d[2].ValueFixedPoint = 1;
            d[3].ValueFixedPoint = 0xfffd;
            uint crc = d.CalcCRC();
            d[3].ValueFixedPoint = 0xfffe;
            // The CRC covers the value at 0x24, so changing 0xfffd to 0xfffe changes it.
            Assert.NotEqual(crc, d.CalcCRC());

            // Index 2 is entry 1.02. The range 0x20 to 0x24 still includes 0x22, so CalcCRC throws
            // and names the address.
            d.RemoveAt(2);   // address 0x22 is gone
            Exception e = Assert.Throws<Exception>(() => d.CalcCRC());
            Assert.Equal("Missing address:0x22", e.Message);
        }
    }

    public class VariableTests
    {
        [Fact]
        public void ValueSetter_ClampsAndRaisesTheLimitEvents()
        {
            TVariable v = new TVariable();
            v.number = 1.01;
            v.Min = 0; v.Max = 100;
            v.ScalingFactor = "10";
            var high = new List<double>(); var low = new List<double>();
            v.ValueTooHighEvent += (n, x) => high.Add(x);
            v.ValueTooLowEvent += (n, x) => low.Add(x);

            // 150 is clamped to Max 100 and stored as 1000 with a factor of 10. The high event
            // receives 100, the value actually stored.
            v.Value = "150";
            Assert.Equal(1000, v.ValueFixedPoint);
            Assert.True(v.limited);
            Assert.Equal(new List<double> { 100 }, high);

            // A comma is accepted as the decimal separator. -2.5 is clamped to Min 0, and
            // sOldValue keeps the previous 100.00.
            v.Value = "-2,5";
            Assert.Equal(0, v.ValueFixedPoint);
            Assert.Equal(new List<double> { 0 }, low);
            Assert.True(v.changedValue);
            Assert.Equal("100.00", v.sOldValue.Replace(" ", ""));

            // With limit_value off, 120 is stored as 1200. The high event still fires, now with
            // 120.
            v.limit_value = false;
            v.Value = "120";
            Assert.Equal(1200, v.ValueFixedPoint);
            Assert.Equal(new List<double> { 100, 120 }, high);
        }

        [Fact]
        public void NumberFormats_ByType()
        {
            TVariable v = new TVariable();
            v.Min = -1e6; v.Max = 1e6;
            v.ScalingFactor = "100";
            // Read as signed 16 bit, 0xff9c is -100, and -100 divided by 100 gives -1.00. As
            // UNSIGNED_FLOAT the raw value is 65436, which gives 654.36.
            v.ValueFixedPoint = 0xff9c;      // -100 as signed 16 bit
            v.Valid = true;
            Assert.Equal("-1.00", v.Value.Replace(" ", ""));
            Assert.Equal("-1.0000", v.ValueDoublePrecision);
            v.Type = (int)TVariable.par_type.UNSIGNED_FLOAT;
            Assert.Equal("654.36", v.GetValueStr());
            Assert.Equal(654.36, v.DValue, 2);
            v.Type = (int)TVariable.par_type.HEX;
            Assert.Equal("0xff9c", v.Value);
            v.Type = (int)TVariable.par_type.COMMENT;
            Assert.Equal("", v.Value);
            v.Type = (int)TVariable.par_type.UINT;
            // An invalid value shows "?" whatever its type.
            v.Valid = false;
            Assert.Equal("?", v.Value);
        }
    }

    public class BlockTests
    {
        [Fact]
        public void WriteToFile_ReadFromFile_AndItsErrors()
        {
            string dir = TestFiles.Dir();
            string f = Path.Combine(dir, "dev.b51_142");
            TBlock b = new TBlock();
            // i * 7 wraps to its low 8 bits in each byte, so the buffer is not a plain ramp.
            for (int i = 0; i < b.Size; i++) b.Buffer[i] = (byte)(i * 7);
            b.WriteToFile(f, 3, 5100, 142);

            TBlock r = new TBlock();
            // Class 5149 is accepted for a file written with 5100, while 5200 is rejected on the
            // device check.
            r.ReadFromFile(f, 3, 5149, 142);
            Assert.True(r.Read);
            Assert.Equal(b.Buffer, r.Buffer);

            Exception e = Assert.Throws<Exception>(() => new TBlock().ReadFromFile(f, 3, 5200, 142));
            Assert.Equal("Device is not matching", e.Message);

            // The header matches, but the file has only two data lines, so the block size check
            // fails.
            File.WriteAllText(f, "[type]:=3\n[devver]:=5100\n[ver]:=142\n$1\n$2");
            e = Assert.Throws<Exception>(() => new TBlock().ReadFromFile(f, 3, 5100, 142));
            Assert.Equal("Wrong size of data!", e.Message);
        }
    }

    public class SmallPartsTests
    {
        [Fact]
        public void LanguageMsg_ShowsAMissingKeyMarked()
        {
            LanguageMsg m = new LanguageMsg();
            m.Init("Default");
            Assert.Equal("Error opening port", m.S("Error_opening_port"));
            // A key with no text comes back as the key with "!" in front, so missing translations
            // stay visible.
            Assert.Equal("!Not_a_key", m.S("Not_a_key"));
        }

        [Fact]
        public void TAvg_AverageAndDeviationOverTheWindow()
        {
            Average.TAvg a = new Average.TAvg(3);
            // With a window of 3, the value 100 drops out, leaving 1, 2 and 3. The average is 2,
            // the minimum 1, and the deviation is sqrt((1 + 0 + 1) / 2) = 1.
            a.Add(100); a.Add(1); a.Add(2); a.Add(3);   // the oldest drops out
            Assert.Equal(2, a.Average);
            Assert.Equal(1, a.StDev);
            Assert.Equal(1, a.Min);
            Assert.Equal(0.5, Average.TAvg.GetStaticDev(3, 2));
        }
    }
}
