using System.IO;
using Xunit;

namespace SingleFeeder.Tests
{
    public class MAPIMailWrapperTests
    {
        [Fact]
        public void WithoutSimpleMAPISendMailReturnsTheFailureThatSendEMailChecksFor()
        {
            // Linux has no MAPI32.DLL; SendEMail closes its window with DialogResult false on null
            Assert.Null(MAPIMailWrapper.SendMail(Path.GetTempFileName(), "Handbuch", "Anbei das Handbuch"));
        }
    }
}
