/*
 * Declares the option callback delegate and the kinds of option value.
 */
namespace NDesk.Options
{
    public delegate void OptionAction<TKey, TValue>(TKey key, TValue value);

    public enum OptionValueType
    {
        None,
        Optional,
        Required
    }
}
