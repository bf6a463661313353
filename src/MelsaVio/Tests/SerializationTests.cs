/*
 * Round-trips the default project template through XML: builds an XMLProject from the
 * supported-version template, serializes and parses it with FileManager, asserts that settings,
 * the three libraries and the whole object compare equal, then requires ConvertFromXML on the
 * parsed copy to succeed.
 */
using MelsaVio.Device;
using MelsaVio.Ladder;

namespace MelsaVio.Tests;

using static MelsaVio.Device.IntellECAT;
using Xunit;

public class SerializationTests
{
	[Xunit.Fact]
	private void TestProjectSerialization()
	{
		_ = PlatformDefinition.Platforms;
		if (!IntellECATDefaultProject.GetVersion(IntellECATDef.SupportedVersion, out var projectTemplate))
		{
			throw new Exception();
		}

		var projectXML = new XMLProject(projectTemplate);
		var serialized = FileManager.ObjToXML(projectXML, out var err1);
		if (err1 != null) throw err1;
		var unserialized = FileManager.XMLToObj<XMLProject>(serialized, out err1);
		// XMLToObj reports failure by returning null, and err1 may still be null then, so a plain
		// exception is the fallback.
		if (unserialized == null) throw err1 ?? new Exception();

		Assert.Equal(projectXML.ProjectSettings, unserialized.ProjectSettings);
		Assert.Equal(projectXML.LadderLibrary, unserialized.LadderLibrary);
		Assert.Equal(projectXML.InstanceLibrary, unserialized.InstanceLibrary);
		Assert.Equal(projectXML.SlaveLibrary, unserialized.SlaveLibrary);
		Assert.Equal(projectXML, unserialized);

		// This isn't great, but it reduces the code sprawl of comparing every property
		if (!unserialized.ConvertFromXML(out _))
		{
			throw new Exception();
		}
	}
}
