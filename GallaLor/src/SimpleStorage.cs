using System;
using System.Linq;

namespace GallaLor
{
	/// <summary>
	/// Interface for class that stores values by key on the device.
	/// </summary>
	public interface SimpleStorage
	{
		/// <summary>
		/// Set a String value to the specified key
		/// </summary>
		/// <param name="key">The key to set the value to.</param>
		/// <param name="value">Value to set.</param>
		void SetString(string key, string value);

		/// <summary>
		/// Get a String value at the specified key
		/// </summary>
		/// <param name="key">The key to read the value from.</param>
		string GetString(string key);

		/// <summary>
		/// Set a Boolean value to the specified key
		/// </summary>
		/// <param name="key">The key to set the value to.</param>
		/// <param name="state">State to be set.</param>
		void SetBool(string key, bool state);

		/// <summary>
		/// Get a Boolean value at the specified key
		/// </summary>
		/// <param name="key">The key to read the value from.</param>
		Boolean GetBool(string key);
	}
}
