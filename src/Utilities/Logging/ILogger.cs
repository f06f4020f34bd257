/*
 * Logs an informational message from a template and values for its placeholders.
 */
namespace DeepL.Utilities.Logging
{
    public interface ILogger
    {
        void Info(string messageTemplate, params object[] propertyValues);
    }
}
