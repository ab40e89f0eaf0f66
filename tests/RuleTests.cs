/*
 * Checks push, snap, belt and singleton rules directly on the in-process handles, with no scripted
 * run. Each test calls Init on a fresh handle before adding pieces, and uses Device.Wait so timed
 * moves finish before positions are asserted.
 */
using proSmallPusher;
using UnityEngine;
using Xunit;

namespace SmallPusher.Tests
{
    [Collection("game in process")]
    public class RuleTests
    {
        /// <summary>
        /// Puts a bare object on the ground plane at (x, 0, z), so cells are addressed by x and z
        /// only.
        /// </summary>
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

            // The chain toward +z ends in a fixed piece and the piece at x -1 is fixed, so two
            // sides report false. Only requested sides can report true. A flag array whose length
            // is not four gives null.
            Assert.Equal(new[] { false, true, false, true }, boxes.CanPushCheckSingle(Vector3.zero, new[] { true, true, true, true }));
            Assert.Equal(new[] { false, true, false, false }, boxes.CanPushCheckSingle(Vector3.zero, new[] { false, true, false, false }));
            Assert.Null(boxes.CanPushCheckSingle(Vector3.zero, new bool[3]));
        }

        [Fact]
        public void ACrateJustShortOfTheNextCellIsSnappedToItAndPushedOn()
        {
            CubeBoxHandle boxes = new CubeBoxHandle();
            boxes.Init();
            BoxHandle pushed = boxes.AddTran(At(40, 1));
            Transform near = boxes.AddTran(At(40, 2)).m_tran;
            // Left at z 1.95, short of its cell at 2, so the push from z 1 must still reach it and
            // it ends snapped to whole cell 3.
            near.position = new Vector3(40, 0, 1.95f);

            boxes.PushMove(pushed, Face.Up, CommonHandle.pushTime, null);
            Device.Wait(0.5f);
            Assert.Equal(new Vector3(40, 0, 2), pushed.m_tran.position);
            Assert.Equal(new Vector3(40, 0, 3), near.position);
        }

        [Fact]
        public void ABeltTurnedAQuarterThatReadsJustShortOf90CarriesUp()
        {
            TransmissionBandHandle belts = new TransmissionBandHandle();
            belts.Init();
            Transform tile = At(50, 0);
            // At 89.99 degrees rather than exactly 90, the belt must still carry the box one whole
            // cell to z 1.
            tile.rotation = Quaternion.Euler(0, 89.99f, 0);
            belts.AddTran(tile);
            BoxHandle box = new BoxHandle { m_tran = At(50, 0), m_activity = true };

            belts.CheckInSide(box);
            Device.Wait(1.2f);
            Assert.Equal(new Vector3(50, 0, 1), box.m_tran.position);
        }

        sealed class OnlyOne : MonoSingleton<OnlyOne>
        {
            public int inits;

            protected override void Init()
            {
                inits++;
            }

            protected override void UnInit()
            {
            }
        }

        [Fact]
        public void AMonoSingletonIsInitedOnceAndACopyLeavesItInPlace()
        {
            OnlyOne first = MonoSingleton<OnlyOne>.Instance;
            Assert.Equal(1, first.inits);
            // Adding a second component of the singleton type must neither replace Instance nor
            // run Init again; the wait lets the copy start first.
            new GameObject("copy", typeof(OnlyOne));
            Device.Wait(0.1f);
            Assert.Same(first, MonoSingleton<OnlyOne>.Instance);
            Assert.Equal(1, first.inits);
        }
    }
}
