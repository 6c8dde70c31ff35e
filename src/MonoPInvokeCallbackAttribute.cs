/*
 * Marker attribute for native callbacks; the delegate type passed to it is discarded.
 */
using System;
 
public sealed class MonoPInvokeCallbackAttribute : Attribute 
{
	public MonoPInvokeCallbackAttribute(Type type)
	{
	}
}
