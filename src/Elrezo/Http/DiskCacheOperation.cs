/*
 * A plain data holder that pairs a Request with isDone and fromCache flags, both false at first.
 */
using Elrezo.Concurrent;

namespace Elrezo.Http {
public class DiskCacheOperation {
	public bool isDone = false;

	public bool fromCache = false;

	public Request request;
}


}
