using System;
using UnityEngine;
using Xunit;
using static LevelScene;

// The level's map dragged and pinched with a finger, or zoomed by the wheel; InputController hands the
// gestures to Zoom.
public class ZoomTests : IDisposable
{
	public void Dispose() { Close(); }

	static float size { get { return Camera.main.orthographicSize; } }

	// The camera as the level's scene holds it: scroll and zoom on, no closer than 300, over a background of 1600 by
	// 1200 around the map's middle (x -800..800, z -600..600), whose width fits at size 500.
	static void Scene()
	{
		var zoom = Camera.main.GetComponent<Zoom>();
		zoom.scrollIsEnable = zoom.zoomIsEnable = true;
		zoom.minimumSize = 300;
		Make("Main_Background", go =>
		{
			var sprite = go.GetComponent<Sprite>();
			sprite.width = 1600;
			sprite.height = 1200;
			sprite.plane = SpriteRoot.SPRITE_PLANE.XZ;
		}, typeof(Sprite));
	}

	// The camera stands over that point of the map.
	static void Over(float x, float z)
	{
		Assert.InRange(Camera.main.transform.position.x, x - 0.05f, x + 0.05f);
		Assert.InRange(Camera.main.transform.position.z, z - 0.05f, z + 0.05f);
	}

	// The finger goes down in the screen's middle, moves by (dx, dy) pixels, 10 a frame, and lifts; the scroll eases out.
	static void Drag(float dx, float dy)
	{
		var at = new Vector3(640, 400, 0);
		Input.SimulateMousePosition(at);
		Input.SimulateMouseButtonDown();
		Frames.Run(1);
		int steps = (int)(Math.Max(Math.Abs(dx), Math.Abs(dy)) / 10);
		for (int i = 1; i <= steps; i++)
		{
			Input.SimulateMousePosition(at + new Vector3(dx, dy, 0) * i / steps);
			Frames.Run(1);
		}
		Input.SimulateMouseButtonUp();
		Frames.RunFor(5);
	}

	// Two fingers across the screen's middle, from `from` to `to` pixels apart, 100 a frame, then lifted.
	static void Pinch(int from, int to)
	{
		for (int d = from; ; d += Math.Sign(to - from) * 100)
		{
			Input.SimulateTouch(0, new Vector2(640 - d / 2, 400));
			Input.SimulateTouch(1, new Vector2(640 + d / 2, 400));
			Frames.Run(1);
			if (d == to)
				break;
		}
		Input.SimulateTouchEnd(0);
		Input.SimulateTouchEnd(1);
		Frames.Run(2);
	}

	// A notch of the wheel zooms in or out by 1 (20 at 0.05); pinches zoom by 0.05 a pixel of spread, between 300 and
	// the background's width; a press that does not move scrolls nothing; the map follows the finger, the camera 5
	// units a pixel the other way (one unit a pixel at the start), and stays over the background, also when zooming out.
	[Fact]
	public void DragScrollsAndPinchZoomsWithinTheBackground()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, Scene, new WaveSpec(100, 0, Peasant));
			Assert.Equal(500, size);
			Input.SimulateMouseWheel(0.1f);
			Frames.RunFor(1);
			Assert.Equal(499, size);
			Input.SimulateMouseWheel(-0.1f);
			Frames.RunFor(1);
			Assert.Equal(500, size);
			for (int i = 0; i < 5; i++)
				Pinch(100, 1100);
			Assert.Equal(300, size);
			Over(0, 0);

			Input.SimulateMousePosition(new Vector3(640, 400, 0));
			Input.SimulateMouseButtonDown();
			Frames.RunFor(0.2f);
			Input.SimulateMouseButtonUp();
			Frames.RunFor(1);
			Over(0, 0);

			Drag(40, 0);
			Over(-200, 0);
			Drag(100, -100);
			Over(-320, 300);                                    // half the view, 480 by 300, inside the left and top edges

			for (int i = 0; i < 5; i++)
				Pinch(1100, 100);
			Assert.Equal(500, size);
			Over(0, 100);
		});
		Assert.Empty(errors);
	}
}
