using proSmallPusher;
using UnityEngine;
using Xunit;

namespace SmallPusher.Tests
{
    [Collection("game in process")]
    public class RuleTests
    {
        static Transform At(float x, float z)
        {
            Transform t = new GameObject("[piece]").transform;
            t.position = new Vector3(x, 0, z);
            return t;
        }

        [Fact]
        public void AFixedPieceAtTheEndOfAChainBlocksThePushOnThatSideOnly()
        {
            CubeBoxHandle boxes = new CubeBoxHandle();
            boxes.Init();
            boxes.AddTran(At(0, 1));
            boxes.AddTran(At(0, 2));
            boxes.AddFixedTran(At(0, 3));
            boxes.AddTran(At(1, 0));
            boxes.AddFixedTran(At(-1, 0));

            Assert.Equal(new[] { false, true, false, true }, boxes.CanPushCheckSingle(Vector3.zero, new[] { true, true, true, true }));
            Assert.Equal(new[] { false, true, false, false }, boxes.CanPushCheckSingle(Vector3.zero, new[] { false, true, false, false }));
            Assert.Null(boxes.CanPushCheckSingle(Vector3.zero, new bool[3]));
        }
    }
}
