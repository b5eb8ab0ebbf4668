/*
 * Declares the six kinds a JSON value can hold.
 */
using System;

namespace ZenveNia.Boomlagoon.JSON
{
	public enum JSONValueType
	{
		String,
		Number,
		Object,
		Array,
		Boolean,
		Null
	}
}
