using System;
using System.Linq;
/// <summary>
/// Adds a Contains overload that takes a StringComparison; the built-in one always compares
/// ordinally and is case sensitive.
/// </summary>
public static class StringExtensions
{
	/// <summary>
	/// Provides a <see cref="System.StringComparison"/> extension method to
	/// <see cref="System.String.Contains(System.String)"/>.
	/// </summary>
	/// <param name="str">The string on which this method works.</param>
	/// <param name="substring">The substring for which this method searches.</param>
	/// <param name="comp">The string comparison type for the search.</param>
	/// <returns><c>true</c>, if and only if the parameter
	/// <paramref name="substring"/> lies within the parameter
	/// <paramref name="str"/> with care about the string comparison type.</returns>
	/// <remarks><para>This method provides similar semantics to
	/// <see cref="System.String.Contains(System.String)"/> with a difference: for
	/// <c>System.String.Contains(String)</c> this parameter is always considered yielding a case
	/// sensitive comparison, while this parameter is a string comparison (case sensitive or not).
	/// Also this method is overloaded to not only support behavior like
	/// <c>System.String.Contains(String)</c>, but also stay consistent with other string operations
	/// of the <see cref="System.String"/> class in the .NET framework library, as for instance
	/// <see cref="System.String.IndexOf(String, StringComparison)"/> and
	/// <see cref="System.String.StartsWith(String, StringComparison)"/>.</para>
	/// <para>For more information on the semantics of case folding see
	/// <seealso cref="System.String.ToUpper(System.Globalization.CultureInfo)"/>.</para></remarks>
	/// <example>For instance, for a lower case comparison:
	/// <code language="C#">
	///  string String { get; set; }
	///  string Substring { get; set; }
	///  bool BooleanValue
	///  {
	///     get
	///     {
	///        return String.Contains(Substring, toLower);
	///     }
	///  }
	/// </code>
	/// <para>The property <code language="C#">BooleanValue</code> yields
	/// <code language="C#">true</code> if the string
	/// <code language="C#">Substring</code> lies within the string
	/// <code language="C#">String</code> – or in other words if
	/// <code language="C#">String</code> contains
	/// <code language="C#">Substring</code> – while a lower case comparison
	/// with respect to the current culture info is applied both to
	/// <code language="C#">String</code> and <code language="C#">Substring</code>.</para>
	/// </example>
	/// <exception cref="ArgumentNullException">Occurs, if and only if <paramref name="substring"/>
	/// is <c>null</c>.</exception>
	/// <exception cref="ArgumentException">Occurs, if and only if <paramref name="comp"/> yields
	/// something different to any of the string comparison types; as for instance if the parameter
	/// <paramref name="comp"/> is simply cast to some <c>System.StringComparison</c> from an integer
	/// value not listed.</exception>
	public static bool Contains(this string str, string substring, StringComparison comp)
	{
		// Null is rejected here with a named argument, before IndexOf runs; a null str is not
		// checked and fails at the IndexOf call.
		if (substring == null)
			throw new ArgumentNullException("substring",
				"substring cannot be null.");
		// Values cast from integers outside the enum, such as (StringComparison)99, are rejected
		// before any search.
		if (!Enum.IsDefined(typeof(StringComparison), comp))
			throw new ArgumentException("comp is not a member of StringComparison",
				"comp");

		// IndexOf returns -1 when there is no match, and an empty substring matches at 0, so
		// "abc".Contains("", comp) is true.
		return str.IndexOf(substring, comp) >= 0;
	}
}
