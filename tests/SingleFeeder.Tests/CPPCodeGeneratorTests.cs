/*
 * Checks that CPPCodeGenerator fills the marked regions of a plug-in's C++ sources in a temporary
 * folder. The test seeds the five files the generator expects, each with its regions between
 * "//#region name" and "//#endregion name". It runs Generate, then reads the results back. They
 * must show that stale region content is replaced, the Hello request class and its type define are
 * written, a new cliHelloRequest.cpp appears, and the I/O command's first child is registered.
 */
using System;
using System.IO;
using Xunit;

namespace SingleFeeder.Tests
{
    public class CPPCodeGeneratorTests
    {
        [Fact]
        public void GenerateWritesTheHeaderOfTheHelloRequestIntoItsRegionOfCliRequestH()
        {
            // The plug-in's sources as the generator expects them: each generated part between
            // "//#region name" and "//#endregion name".
            string dir = Path.Combine(Path.GetTempPath(), "sf-cpp-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "cliRequest.h"), "class cliRequest {};\r\n//#region classes\r\nold\r\n//#endregion classes\r\n");
            File.WriteAllText(Path.Combine(dir, "cliResponse.h"), "//#region classes\r\n//#endregion classes\r\n");
            File.WriteAllText(Path.Combine(dir, "cliResponse.cpp"), "//#region factory\r\n//#endregion factory\r\n");
            File.WriteAllText(Path.Combine(dir, "cliCommandIO.cpp"), "//#region children\r\n//#endregion children\r\n");
            File.WriteAllText(Path.Combine(dir, "SFLocalization.h"), "//#region strings\r\n//#endregion strings\r\n");

            // Both constructor arguments name the temp folder, so the generator reads the seeded
            // files and writes its output in the same place the asserts read from.
            Assert.True(new CPPCodeGenerator(dir, dir).Generate());

            string header = File.ReadAllText(Path.Combine(dir, "cliRequest.h"));
            // The seeded "old" between the classes markers must be gone, so the region is
            // rewritten rather than appended to.
            Assert.DoesNotContain("old", header);
            Assert.Contains("#define CLI_TYPE_HELLO L\"Hello\"\r\n", header);
            // After the constructor declaration the expected break is Environment.NewLine, not the
            // \r\n used everywhere else, so this expectation follows the running platform's
            // newline at that point.
            Assert.Contains(
                "class cliHelloRequest: public cliRequest\r\n{\r\nprivate:\r\n" +
                "    wstring loginId;\r\n    wstring databaseId;\r\n" +
                "\r\npublic:\r\n" +
                "\r\n    cliHelloRequest(LPCWSTR clientId, LPCWSTR loginId, LPCWSTR databaseId);" + Environment.NewLine +
                "    const wstring& getLoginId() const { return loginId; }\r\n" +
                "    const wstring& getDatabaseId() const { return databaseId; }\r\n" +
                "};\r\n", header);
            // The generator also creates a source file per request class; its body must pass the
            // client id on under the key ClientId.
            Assert.Contains("addData(L\"ClientId\", clientId);", File.ReadAllText(Path.Combine(dir, "cliHelloRequest.cpp")));
            Assert.Contains("children.push_back(\"" + SingleFeederIOCommand.children[0] + "\");", File.ReadAllText(Path.Combine(dir, "cliCommandIO.cpp")));
            // This line is reached only when every assert passed, so a failing run leaves the
            // folder behind.
            Directory.Delete(dir, true);
        }
    }
}
