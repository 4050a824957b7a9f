/*
 * An exception whose only content is the message given to its constructor.
 */
using System;

namespace Elrezo.Concurrent {
public class NotAllowedOperationException : Exception {
	public NotAllowedOperationException (string message) : base (message) {
	}
}
}
