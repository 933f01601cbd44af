/*
 * Property setter helper for UI graphics: assigns and reports whether the value changed.
 */
public static class SetPropertyUtilityExt
{
    public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
    {
        if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
        {
            return false;
        }
        currentValue = newValue;
        return true;
    }
}
