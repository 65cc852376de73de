using System;

/// <summary>
/// Thrown when the texts of a language cannot be loaded.
/// </summary>
public class EDralaviaLanguageNotFound : Exception
{
    public EDralaviaLanguageNotFound(string _Message, Exception _InnerException) : base(_Message, _InnerException)
    {
    }
}
