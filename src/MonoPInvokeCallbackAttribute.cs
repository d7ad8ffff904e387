/*
 * Declares an attribute that takes a Type and keeps no state, as its constructor body is empty.
 */
using System;

public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type type)
    {
    }
}
