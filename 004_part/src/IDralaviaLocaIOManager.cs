using System.Collections.Generic;

/// <summary>
/// A source of localised texts (XML or binary), used by CDralaviaLocaManager.
/// </summary>
public interface IDralaviaLocaIOManager
{
    string Language { get; set; }

    string DefaultLanguage { get; set; }

    string Get(int id);

    string Get(int id, object[] args);

    Dictionary<string, string> GetAll(int id);

    Dictionary<int, Dictionary<string, string>> Dump();

    int Create(string comment);

    int Create(string localizedText, string comment);

    int Create(string localizedText, string comment, int lowerIdLimit, int upperIdLimit);

    void Edit(int id, string newText);

    void Edit(int id, string language, string newText);
}
