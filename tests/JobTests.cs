/*
 * Tests that play the example level through Host, frame by frame, and check velocities, scales,
 * Time values, sorting layers, shader floats and logged text. Host, Time, Input and
 * PickupKatana.hasKatana are all static, so the constructor clears them before building a fresh
 * level, and test parallelization is turned off for the same reason. Input reaches the scripts as
 * held names passed to Play, and contacts reach them through Touch, the same way the example start
 * sends them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job, each from a fresh copy of the example's level, played frame by frame as the
/// start plays it.
/// </summary>
public class JobTests
{
    private readonly Dictionary<string, GameObject> level;
    private readonly PlayerMovement movement;
    private readonly Rigidbody2D body;

    public JobTests()
    {
        // Without the reset, objects from earlier tests would stay in GameObject.live and still
        // get Start and Update calls and show up in overlap queries.
        Host.Reset();
        // Host.Reset does not touch this flag, so a katana picked up in one test would otherwise
        // carry over to the next.
        PickupKatana.hasKatana = false;
        level = Program.BuildLevel();
        movement = level["Player"].GetComponent<PlayerMovement>();
        body = level["Player"].GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Every one of the frames gets the same held names, so a key is held for all of them; calling
    /// Play(n) with no names releases every key for n frames.
    /// </summary>
    private static void Play(int frames, params string[] held)
    {
        for (int i = 0; i < frames; i++) Host.Frame(Program.FrameSeconds, held);
    }

    /// <summary>
    /// By default this reports the start of a contact; passing false reports its end.
    /// </summary>
    private void Touch(string name, bool starts = true) => Program.Touch(level["Player"], level[name], starts);

    [Fact]
    public void RunTurnsAndSlowsOnTheGroundAndInTheAir()
    {
        Play(5, "D");
        Assert.Equal(movement.moveSpeed, body.linearVelocity.x);
        Play(2, "A");
        Assert.Equal(-1, level["Player"].transform.localScale.x);
        Assert.Equal(-1, level["PlayerSprite"].transform.localScale.x);
        Play(30);
        // Thirty frames of 1/60 s make 0.5 s, so the expected speed has moved half of
        // groundDeceleration from -moveSpeed.
        Assert.Equal(-movement.moveSpeed + movement.groundDeceleration / 2, body.linearVelocity.x, 3);
        Play(1, "Space");
        float speed = body.linearVelocity.x;
        Play(30);
        // The same half second counted from the speed at takeoff, this time using airDeceleration.
        Assert.Equal(speed + movement.airDeceleration / 2, body.linearVelocity.x, 3);
    }

    [Fact]
    public void JumpsHoldAndOneDoubleJump()
    {
        // Two more presses in the coyote window after a ground jump: the double jump, then nothing
        Touch("Ground");
        Play(1, "Space");
        Play(1);
        Play(1, "Space");
        Play(1);
        Play(1, "Space");
        Assert.Equal(movement.jumpForce * movement.jumpHoldMultiplier, body.linearVelocity.y, 5);

        // Twenty presses on the ground, landing between them, give twenty jumps
        for (int i = 0; i < 20; i++)
        {
            Touch("Ground");
            // The velocity is zeroed so that each jump starts from rest and the first frame gives
            // exactly jumpForce.
            body.linearVelocity = Vector2.zero;
            Play(1, "Space");
            Assert.Equal(movement.jumpForce, body.linearVelocity.y);
            Play(1);
            Assert.Equal(movement.jumpForce * movement.jumpHoldMultiplier, body.linearVelocity.y, 5);
        }
        Play(20);
        Play(1, "Space");
        Assert.Equal(movement.jumpForce, body.linearVelocity.y);
        Play(1);
        Play(1, "Space");
        Assert.Equal(movement.jumpForce * movement.jumpHoldMultiplier, body.linearVelocity.y, 5);
    }

    [Fact]
    public void WallSlideAndOneWallJumpAwayFromTheWall()
    {
        Play(1, "Space");
        Play(20);
        Touch("WallRight");
        Play(1, "D");
        Assert.Equal(-movement.wallSlideSpeed, body.linearVelocity.y);
        Play(1, "D", "Space");
        Assert.Equal(new Vector2(-movement.wallJumpForce, movement.jumpForce), body.linearVelocity);
        Touch("WallRight", false);
        Play(1, "D");
        // One frame is 1/60 s, so the expected speed is one frame's share of airDeceleration taken
        // off -wallJumpForce.
        Assert.Equal(-movement.wallJumpForce + movement.airDeceleration * Program.FrameSeconds, body.linearVelocity.x, 3);
        Play(20);
        Touch("WallRight");
        Play(1, "D");
        Play(1, "D", "Space");
        Assert.Equal(new Vector2(movement.moveSpeed, -movement.wallSlideSpeed), body.linearVelocity);
    }

    [Fact]
    public void DashNeedsTheKatanaAndWaitsForTheSlider()
    {
        Play(1, "Mouse1");
        Assert.Equal(Vector2.zero, body.linearVelocity);
        Play(1);
        Touch("Katana");
        Assert.True(PickupKatana.hasKatana);
        // Destroy took the katana object out of GameObject.live, so none of its components can be
        // found.
        Assert.Null(UnityEngine.Object.FindObjectOfType<PickupKatana>());

        // With W and D held, the expected dash direction is (0.86, 0.5), scaled by dashDistance /
        // dashTime.
        var dash = new Vector2(0.86f, 0.5f) * (movement.dashDistance / movement.dashTime);
        Play(1, "Mouse1", "W", "D");
        Play(10);
        Assert.Equal(dash, body.linearVelocity);
        Play(3);
        Assert.Equal(0, body.linearVelocity.y);
        Play(1, "Mouse1", "W");
        Assert.Equal(0, body.linearVelocity.y);
        Play(60);
        Assert.Equal(movement.dashCooldown, movement.dashCooldownSlider.value);
        Play(1, "Mouse1", "W");
        Assert.Equal(movement.dashDistance / movement.dashTime, body.linearVelocity.y);
    }

    [Fact]
    public void ScanSlowsTimeAndMovesTheNearScannableSpriteForAWhile()
    {
        string Layers() => string.Join("/", new[] { "NearBackground", "FarBackground", "OtherBackground" }
            .Select(name => level[name].GetComponent<SpriteRenderer>().sortingLayerName));
        Play(1, "Scan");
        // 0.004 is the default fixedDeltaTime of 0.02 multiplied by the 0.2 time scale.
        Assert.Equal((0.2f, 0.004f), (Time.timeScale, Time.fixedDeltaTime));
        // Coroutine waits count down Time.deltaTime, which Host.Frame scales by timeScale, so
        // while time is slowed each frame moves them forward only 0.2/60 s.
        Play(70);
        Assert.Equal(0.2f, Time.timeScale);
        Play(10);
        Assert.Equal((1f, 0.02f), (Time.timeScale, Time.fixedDeltaTime));
        Assert.Equal("Background/Background/Background", Layers());
        Play(20);
        // Only NearBackground changes layer; FarBackground lies beyond the scan radius, and
        // OtherBackground is on layer 0, which the scan mask leaves out.
        Assert.Equal("Scanned/Background/Background", Layers());
        Play(280);
        Assert.Equal("Scanned/Background/Background", Layers());
        Play(20);
        Assert.Equal("Background/Background/Background", Layers());
    }

    [Fact]
    public void ShockWaveGoesOutAndBackOnce()
    {
        var material = level["ShockWave"].GetComponent<SpriteRenderer>().material;
        (double, double) Values() => (Math.Round(material.GetFloat(Shader.PropertyToID("_WaveDistanceFromCenter")), 3),
            Math.Round(material.GetFloat(Shader.PropertyToID("_RadiusHigher")), 3));
        Play(1, "E");
        Play(45);
        Assert.Equal((1, 2), Values());
        Play(1, "E");
        Play(50);
        Assert.Equal((-0.1, 0.4), Values());
    }

    [Fact]
    public void PostProcessingCheckLogsWhatIsMissing()
    {
        var log = new StringWriter();
        // Standard output is captured so the assertions can search the checker's messages.
        Console.SetOut(log);
        UnityEngine.Object.Destroy(level["Main Camera"].GetComponent<PostProcessLayer>());
        level["PostProcessVolume"].GetComponent<PostProcessVolume>().isGlobal = false;
        Play(1);
        Assert.Contains("Error: PostProcessLayer is missing on the Main Camera!", log.ToString());
        Assert.Contains("Warning: PostProcessVolume is not set to Global.", log.ToString());

        // The rebuilt level has new behaviours that have not run Start yet, and the log still
        // holds the earlier lines, so these checks match against the lines added after them.
        Host.Reset();
        Program.BuildLevel();
        Play(1);
        Assert.Contains("PostProcessLayer is present on the Main Camera.", log.ToString());
        Assert.Contains("PostProcessVolume is correctly assigned and global.", log.ToString());
    }
}
