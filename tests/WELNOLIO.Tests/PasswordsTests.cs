using System;
using System.IO;
using Xunit;

namespace WELNOLIO.Tests
{
    // TPasswords reads Users.txt from the program's folder, here the test's output folder; the
    // tests write their own table there and put the shipped file back afterwards.
    public class PasswordsTests
    {
        static readonly string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Users.txt");

        static TPasswords Read(string text)
        {
            string shipped = File.ReadAllText(file);
            try { File.WriteAllText(file, text); return new TPasswords(); }
            finally { File.WriteAllText(file, shipped); }
        }

        [Fact]
        public void TableRules()
        {
            TPasswords p = Read("# comment\n#ghost;7;1;1000\nalice;5;305419896;100\nbob;9;1;50\nbroken;x;1;1\n");
            Assert.Equal(new[] { "alice", "bob" }, p.Usn);
            Assert.Equal(5, p.GetID("Alice"));
            Assert.Equal(-1, p.GetID("ghost"));
            Assert.Equal(100, p.GetLevel("alice"));
            Assert.Equal(0, p.GetLevel("nobody"));
            // Own lock or none: 1; a lower level's lock: 2; a higher level's or unknown user: 0.
            Assert.Equal(1, p.canUnlock("alice", 5));
            Assert.Equal(1, p.canUnlock("bob", 0));
            Assert.Equal(2, p.canUnlock("alice", 9));
            Assert.Equal(0, p.canUnlock("bob", 5));
            Assert.Equal(0, p.canUnlock("nobody", 0));
        }
    }
}
