namespace Dralavia.VSL
{
	/// <summary>
	/// Key/value store a node writes its savegame state to and reads it back from.
	/// </summary>
	public interface IVSLSerializable
	{
		bool HasValue(string key);
		bool GetBool(string key);
		int GetInt(string key);
		float GetFloat(string key);
		string GetString(string key);
		void Set(string key, bool value);
		void Set(string key, int value);
		void Set(string key, float value);
		void Set(string key, string value);
	}
}
