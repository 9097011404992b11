/*
 * Checks how the camera answers touch in the running scene. A ground tap moves the camera parent
 * there and adds the walked distance to ChallengeManager.moveDist. A tap on a closed area leaves
 * the camera in place and shows the pin in disablePinColor. A drag turns the yaw, and a pinch
 * changes camDist only within fixed bounds. A tapped pockle becomes the Watch target until
 * RemoveWatchTarget. Each test seeds the save with FinishedSave, then calls Play.Enter, then reads
 * managers through Play.Get.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CameraTests
    {
        [Fact]
        public void ATapOnOpenGroundMovesTheCameraThereAndCountsTheDistance()
        {
            // The pockle time is set 600 seconds after Play.Now; the watch test below sets it 100
            // seconds before Play.Now instead.
            Play.FinishedSave(("TIME_FULL_POCKLE", (Play.Now + 600).ToString()));
            var s = Play.Enter();
            var move = Play.Get<MoveManager>();
            s.Execute("tap Area0");
            // Waiting 3.5 seconds lets the move toward the tapped point finish before the position
            // is checked.
            s.Wait(3.5f);
            // the ray meets the ground's top at z = -5.5; the camera stands 5 above it
            Assert.True(Vector3.Distance(move.CamParentTrans.position, new Vector3(0, 5, -5.5f)) < 0.5f, move.CamParentTrans.position.ToString());
            s.Execute("tap Area0");
            // The second tap on the same area adds to moveDist, and the range 13.5 to 14 brackets
            // 55 / 4 = 13.75 with room for float drift.
            Assert.InRange(Play.Get<ChallengeManager>().moveDist, 13.5f, 14f);  // 55 units walked, 4 to the metre
            Play.NoExceptions();
        }

        [Fact]
        public void AClosedAreaIsRefusedDragTurnsAndPinchZoomsWithinBounds()
        {
            Play.FinishedSave(("TIME_FULL_POCKLE", (Play.Now + 600).ToString()));
            var s = Play.Enter();
            var move = Play.Get<MoveManager>();
            // The camera is placed at x = 90 first, so an unchanged position after the tap proves
            // the move was refused.
            move.CamParentTrans.position = new Vector3(90, 5, 0);
            s.Execute("tap Area1");                                               // closed at level 1
            s.Wait(1);
            Assert.Equal(new Vector3(90, 5, 0), move.CamParentTrans.position);
            Assert.True(Play.Get<TouchManager>().pin.activeSelf);
            Assert.Equal(Play.Get<TouchManager>().disablePinColor, Play.Get<TouchManager>().pin.GetComponent<Projector>().material.color);

            var yaw = move.CamParentTrans.eulerAngles.y;
            s.Execute("drag 100 0");
            s.Wait(1);
            // DeltaAngle gives the shortest signed turn, so a yaw that wraps past 360 still
            // counts; a 100-pixel horizontal drag must turn more than 30 degrees.
            Assert.True(Mathf.Abs(Mathf.DeltaAngle(yaw, move.CamParentTrans.eulerAngles.y)) > 30);

            // The pinch checks run with the camera forced into Watch mode.
            move.cameraMode = DataManager.CameraMode.Watch;
            var dist = move.camDist;
            s.Execute("pinch 50");
            s.Wait(0.2f);
            Assert.True(move.camDist < dist - 0.05f);                            // zoomed out
            // Oversized pinches must stop at camDist -3 one way and -0.5 the other, so camDist
            // stays between -3 and -0.5, and zooming out makes it more negative.
            s.Execute("pinch 100000");
            s.Wait(1);
            Assert.Equal(-3, move.camDist, 3);
            s.Execute("pinch -100000");
            s.Wait(1);
            Assert.Equal(-0.5f, move.camDist, 3);
        }

        [Fact]
        public void TheCameraWatchesATappedPockleUntilReleased()
        {
            Play.FinishedSave(("DICT_FOUND_COUNT", "|Haramaki:1"), ("REST_POCKLE_VALUE", 1), ("TIME_FULL_POCKLE", (Play.Now - 100).ToString()));
            var s = Play.Enter();
            var move = Play.Get<MoveManager>();
            var pockle = Play.Pockles[0].GetComponent<PockleScript>();
            // Taps are retried every 2 seconds, up to 20 times, and the loop stops once cameraMode
            // turns Watch, so a missed tap does not fail the test.
            for (int i = 0; i < 20 && move.cameraMode != DataManager.CameraMode.Watch; i++) { s.Tap(pockle.core); s.Wait(2); }
            Assert.Same(pockle.core, move.watchObject);
            s.Wait(3);
            Assert.True(Vector3.Distance(move.CamParentTrans.position, pockle.core.transform.position) < 1);
            Assert.True(Play.Get<GameManager>().followText.gameObject.activeSelf);
            // RemoveWatchTarget(false) must clear watchObject and hide followText in the same
            // call, with no frame between.
            move.RemoveWatchTarget(false);
            Assert.Null(move.watchObject);
            Assert.False(Play.Get<GameManager>().followText.gameObject.activeSelf);
            Play.NoExceptions();
        }
    }
}
