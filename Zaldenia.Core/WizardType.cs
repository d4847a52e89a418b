/*
 * Kinds of wizard flow: regular, terms, login, register or custom.
 */
namespace Zaldenia.Core
{
    public enum WizardType
    {
        Regular,
        Terms,
        Login,
        Register,
        Custom
    }
}
