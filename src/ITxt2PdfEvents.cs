/*
 * COM dispatch event interface through which a converter reports progress as a state code and
 * percentage, returning a bool to the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace NorvaLia
{
    [Guid("8BA4611E-BEB9-459c-9911-BB1C1B4A4F67")]
    [ComVisible(true)]
    [InterfaceType( ComInterfaceType.InterfaceIsIDispatch )]
	public interface ITxt2PdfEvents
	{
		[DispId(1)]
		bool Progress( int state, double percent );
	}
}
