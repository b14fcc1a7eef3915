#pragma warning disable
using System;
using System.Collections.Generic;

namespace System.Runtime.CompilerServices
{
	// The System.Runtime.CompilerServices.NullableAttribute and System.Runtime.CompilerServices.NullableContextAttribute provide metadata emitted by the compiler when nullable annotations are used. The compiler places one instance of the attribute on a declaration, with args that apply to its signature. The compiler places an instance of the attribute in children positions as demanded by the types, for example "List<string!>" or "string![]". The compiler also places an instance of the context attribute on each type including the previous scoped value.

	[AttributeUsage( AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false )]
	internal sealed class NullableAttribute : Attribute
	{
		/// <summary>
		/// One flag per position in the declaration's type; a single-value array applies to every
		/// position.
		/// </summary>
		public readonly byte[] NullableFlags;

		/// <summary>
		/// Covers the case where one flag describes every position.
		/// </summary>
		public NullableAttribute( byte b ) => NullableFlags = new[] { b };

		public NullableAttribute( byte[] b ) => NullableFlags = b;
	}

	[AttributeUsage( AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false )]
	internal sealed class NullableContextAttribute : Attribute
	{
		/// <summary>
		/// Default nullability for members inside the marked declaration that carry no
		/// NullableAttribute of their own.
		/// </summary>
		public readonly byte Flag;

		public NullableContextAttribute( byte b ) => Flag = b;
	}
}
