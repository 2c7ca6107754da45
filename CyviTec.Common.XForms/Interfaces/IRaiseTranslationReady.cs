/*
 * Implemented by the shell: tells the views that the translations are loaded, so they rebuild
 * their texts.
 */
namespace CyviTec.Common.XForms.Interfaces
{
    public interface IRaiseTranslationReady
    {
        void RaiseTranslationReady();
    }
}
