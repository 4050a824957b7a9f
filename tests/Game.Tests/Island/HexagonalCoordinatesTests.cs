/*
 * Checks the hex grid coordinates: step distance, the six neighbours and their clock directions,
 * how clock values wrap, and finding the nearest cell of a world point.
 */
using Belretec.Island;
using Xunit;

namespace Game.Tests.Island
{
    public class HexagonalCoordinatesTests
    {
        [Theory]
        [InlineData(4, 2, 3)]
        [InlineData(1, 3, 3)]
        [InlineData(0, 2, 2)]
        [InlineData(-2, 0, 1)]
        [InlineData(0, 0, 0)]
        public void DistanceCountsHexSteps(int x, int z, int expected)
        {
            // Offsets are added to (1, 1) rather than to zero, so the distance is seen to depend
            // only on the difference; it is also checked in both directions.
            var origin = new HexagonalCoordinates(1, 1);
            var other = new HexagonalCoordinates(1 + x, 1 + z);

            // The expected values make a sideways step two apart in x: (-2, 0) is one step, while
            // (4, 2) takes three.
            Assert.Equal(expected, HexagonalCoordinates.Distance(origin, other));
            Assert.Equal(expected, HexagonalCoordinates.Distance(other, origin));
        }

        [Fact]
        public void EachNeighborLiesOneStepAwayInItsClockDirection()
        {
            var center = new HexagonalCoordinates(3, 1);

            // Each neighbour is checked from both sides: from the centre it lies at its clock, and
            // from the neighbour the reverse clock points back.
            foreach (var clock in HexagonalCoordinates.NeighborClokcs())
            {
                var neighbor = center.Neighbor(clock);

                Assert.Equal(1, HexagonalCoordinates.Distance(center, neighbor));
                Assert.Equal(clock, center.GetNeighborDirection(neighbor));
                Assert.Equal(HexagonalCoordinates.ReverseClock(clock), neighbor.GetNeighborDirection(center));
            }
            // Six distinct cells show that no two directions lead to the same neighbour.
            Assert.Equal(6, new System.Collections.Generic.HashSet<HexagonalCoordinates>(center.Neighbors).Count);
        }

        [Fact]
        public void CellsThatAreNotNeighborsHaveNoDirection()
        {
            var center = new HexagonalCoordinates(0, 0);

            Assert.Equal(-1, center.GetNeighborDirection(center));
            // (4, 0) and (0, 2) are both two steps away, so neither has a direction, and the cell
            // itself gets -1 too.
            Assert.Equal(-1, center.GetNeighborDirection(new HexagonalCoordinates(4, 0)));
            Assert.Equal(-1, center.GetNeighborDirection(new HexagonalCoordinates(0, 2)));
        }

        [Fact]
        public void ClocksWrapAroundTheDial()
        {
            // Clock values wrap around a twelve-hour dial, 13 being 1 and -1 being 11; the reverse
            // adds six, so 1 gives 7 and -3 gives 3.
            Assert.Equal(HexagonalCoordinates.Unit01, HexagonalCoordinates.Unit(13));
            Assert.Equal(HexagonalCoordinates.Unit11, HexagonalCoordinates.Unit(-1));
            Assert.Equal(7, HexagonalCoordinates.ReverseClock(1));
            Assert.Equal(3, HexagonalCoordinates.ReverseClock(-3));
        }

        [Fact]
        public void TheNearestCellOfAWorldPointIsFound()
        {
            var cell = new HexagonalCoordinates(3, 1);
            var point = cell.WorldPosition;

            Assert.Equal(cell, HexagonalCoordinates.GetNearestCoordinates(point));
            // A point moved 0.4 along x and 0.3 back along z still snaps to the same cell.
            point.x += 0.4f;
            point.z -= 0.3f;
            Assert.Equal(cell, HexagonalCoordinates.GetNearestCoordinates(point));
        }
    }
}
