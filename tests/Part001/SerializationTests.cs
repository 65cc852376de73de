using SimpleJSON;
using Xunit;

namespace Tests.Part001
{
	public class SerializationTests
	{
		[Fact]
		public void HomeTownDataWrittenToJsonReadsBackEqual()
		{
			CSerializedHomeTownData town = new CSerializedHomeTownData();
			// The umlaut, quotes and newline check that the JSON escaping reads back exactly.
			town.townName = "Gestüt \"Am Bach\"\n";
			town.unlockedZoneIDs = new[] { 3, 7, 12 };

			string text = town.ToJSON().ToString();
			CSerializedHomeTownData read = new CSerializedHomeTownData(JSON.Parse(text));

			Assert.Equal(town.townName, read.townName);
			Assert.Equal(town.unlockedZoneIDs, read.unlockedZoneIDs);
		}
	}
}
