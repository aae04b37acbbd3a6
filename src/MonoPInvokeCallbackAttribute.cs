/// <summary>
/// Marks a static method as a callback invoked from native code.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : System.Attribute {
    /// <summary>
    /// The type argument is accepted but not stored, so the attribute carries no data.
    /// </summary>
    public MonoPInvokeCallbackAttribute(System.Type type) {
    }
}
