/*
 * Exposes a single call that speaks the given text aloud.
 */
namespace AuditManager.Interfaces
{
    public interface ITextToSpeech
    {
        void Speak(string text);
    }
}
