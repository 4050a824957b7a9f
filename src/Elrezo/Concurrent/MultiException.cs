/*
 * Wraps several exceptions in one; its message states their count, and Exceptions returns the
 * array passed to the constructor.
 */
using System;
namespace Elrezo.Concurrent {

public class MultiException : Exception {

	Exception[] exceptions;

	public MultiException (params Exception[] exceptions) : base("There are " + exceptions.Length + " exceptions.") {
		this.exceptions = exceptions;
	}

	public Exception[] Exceptions {
		get { return this.exceptions; }
	}
    
}
}
