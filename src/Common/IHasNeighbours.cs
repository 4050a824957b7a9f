/*
 * Graph node contract that exposes its neighbours as further nodes of the same kind.
 */
using System.Collections.Generic;

namespace Belretec.Common
{
	public interface IHasNeighbours<T>
	{
		IEnumerable<IHasNeighbours<T>> Neighbours { get; }
	}
}
