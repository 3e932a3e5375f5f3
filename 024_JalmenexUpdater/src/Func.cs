/*
 * Declares a parameterless delegate type that returns a value and is covariant in its result.
 */
using System;

namespace Jalmenex.Updater
{
	/// <summary>
	/// Code inside Jalmenex.Updater resolves Func&lt;T&gt; to this type before
	/// System.Func&lt;T&gt;, which only the using directive imports.
	/// </summary>
	internal delegate T Func<out T>();
}
