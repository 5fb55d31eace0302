/*
 * Makes string.IsNullOrEmpty callable as an extension, even on null.
 */
using UnityEngine;
using System;

namespace GARVINOR.Plugins.String
{
	public static class StringExtensions
	{
		public static bool IsNullOrEmpty(this string str)
		{
			return string.IsNullOrEmpty(str);
		}
	}
}
