// Car tests, through Drive in scene Level as the example builds it.
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DriveTests : Play {
  static Vector2 endPoint(GameObject car) {
    // Reads the private endPoint field of Drive by reflection, so renaming that field breaks these
    // tests.
    return (Vector2) typeof(Drive).GetField("endPoint", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(car.GetComponent<Drive>());
  }

  bool any(string namePrefix) { return PlayerLoop.objects.Any(o => o && o.name.StartsWith(namePrefix)); }

  [Fact]
  public void startShowsTheHudAndBuildsTheWorld() {
    drive();
    // The analytics line must come straight after the scene load, on the next output line.
    Assert.Contains("Scene: Level\nAnalytics: Level / Played / Level nr. 1 / 1", printed);
    Assert.True(drawn("back_button") && drawn("Jump button") && drawn("Play button") && drawn("medal") && drawn("0"));
    Assert.True(count("ground(Clone)") >= 2 && count("sky(Clone)") == 1 && count("mountain(Clone)") == 1);
  }

  [Fact]
  public void forwardAcceleratesUpToTheMaxSpeedCap() {
    var body = drive().GetComponent<Rigidbody>();
    // Expected speed after 30 held frames is 30 × 700/3600 ≈ 5.833, a gain of 700/3600 each frame.
    run("hold RightArrow 30");
    Assert.Equal(30 * 700 / 3600f, body.velocity.x, 3);
    Menu.maxSpeedLevel = 2;
    body.velocity = new Vector3(18.9f, 0, 0);
    run("hold RightArrow 2");
    // From 18.9 at max speed level 2, two held frames add only one step (to about 19.094), so the
    // cap lies between those two speeds.
    Assert.Equal(18.9f + 700 / 3600f, body.velocity.x, 3);
  }

  [Fact]
  public void tippedOverCarNeitherDrivesNorLosesUntilNearlyStopped() {
    var car = drive();
    car.transform.localEulerAngles = new Vector3(0, 0, 120);
    car.GetComponent<Rigidbody>().velocity = new Vector3(5, 0, 0);
    run("hold RightArrow 5");
    // Tipped at 120 degrees, held input leaves the speed of 5 unchanged, and the level is not lost
    // yet.
    Assert.Equal(5, car.GetComponent<Rigidbody>().velocity.x, 3);
    Assert.Equal(Menu.STATE_LEVEL, Menu.state);
    car.GetComponent<Rigidbody>().velocity = new Vector3(0.5f, 0, 0);
    // At 0.5 a single frame is enough for the loss.
    run("frames 1");
    Assert.Equal(Menu.STATE_LOSE, Menu.state);
    Assert.Contains("Analytics: Level / Lost / Level nr. 1 / 1\nScene: Menu", printed);
  }

  [Fact]
  public void jumpHappensOncePerOneAndAHalfSecondsWithForceByJumpLevel() {
    var body = drive().GetComponent<Rigidbody>();
    Menu.jumpLevel = 2;
    // Two presses in a row give one jump: vertical velocity 6 at jump level 2 and a single jump
    // sound.
    run("key LeftArrow", "key LeftArrow");
    Assert.Equal(6, body.velocity.y, 3);
    Assert.Equal(1, count("JumpSound(Clone)"));
    run("frames 80", "key LeftArrow");
    // After 80 more frames, less than 1.5 s (90 frames at 1/60 s) has passed, so the press is
    // ignored.
    Assert.Equal(6, body.velocity.y, 3);
    run("frames 10", "key LeftArrow");
    // Ten frames later the press is accepted and adds another 6.
    Assert.Equal(12, body.velocity.y, 3);
  }

  [Fact]
  public void hillsAreStreamedAheadWithCoinsBallsAndTreesEndingWithin0To17() {
    var car = drive();
    Menu.level = 10;
    run("place 1600 5 0");
    // At most 100 frames, until the streamed end point passes x 1635, checking its height every
    // frame.
    for (var i = 0; i < 100 && endPoint(car).x < 1635; i++) {
      run("frames 1");
      Assert.InRange(endPoint(car).y, 0, 17);
    }
    Assert.True(endPoint(car).x >= 1635);
    Assert.True(any("coin(Clone)") && any("ball ") && any("tree"));
  }

  [Fact]
  public void finishIsPlacedOncePastTheMapLength() {
    drive();
    run("place 801 5 0", "frames 5");
    var grounds = count("ground(Clone)");
    run("place 1000 5 0", "frames 5");
    Assert.Equal(1, count("finish(Clone)"));
    // Past x 1000 exactly one finish exists, and no further ground has been added after it.
    Assert.Equal(grounds, count("ground(Clone)"));
  }

  [Fact]
  public void pickedCoinCountsSoundsAndFliesOff() {
    drive();
    run("place 700 5 0", "frames 20");
    // Takes the coin nearest the car's spot at (700, 5, 0).
    var coin = PlayerLoop.objects.Where(o => o && o.tag == "coin").OrderBy(o => (o.transform.position - new Vector3(700, 5, 0)).magnitude).First();
    var from = coin.transform.position;
    run("touch coin");
    Assert.Equal(new[] { 1, 1, 1 }, new[] { Menu.totalCoins, Drive.levelPoints, count("coinSound(Clone)") });
    Assert.NotNull(coin.GetComponent<FadeOut>());
    run("frames 5");
    Assert.True(coin.transform.position.x > from.x && coin.transform.position.y > from.y && drawn("1"));
    run("frames 15");
    // After 20 frames in all the coin no longer counts as a live object.
    Assert.False(coin);
  }

  [Fact]
  public void finishWinsTheLevel() {
    drive();
    run("place 801 5 0", "touch finish");
    // Winning level 1 moves the level on to 2.
    Assert.Equal(new[] { Menu.STATE_WIN, 2 }, new[] { Menu.state, Menu.level });
    Assert.Contains("Analytics: Level / Won / Level nr. 1 / 1\nScene: Menu", printed);
  }

  [Fact]
  public void fallingBelowMinus12LosesTheLevel() {
    drive();
    run("place 10 -11 0");
    Assert.Equal(Menu.STATE_LEVEL, Menu.state);
    // -11 keeps playing and -12.1 loses, so the limit lies between them.
    run("place 10 -12.1 0");
    Assert.Equal(Menu.STATE_LOSE, Menu.state);
  }

  [Fact]
  public void backButtonAndEscapeReturnToTheLevelScreen() {
    // Each command gets a freshly started game.
    foreach (var command in new[] { "click 90 120", "key Escape" }) {
      drive();
      run(command);
      Assert.Equal(Menu.STATE_LEVEL, Menu.state);
      Assert.Contains(PlayerLoop.objects, o => o && o.GetComponent<Menu>() != null);
    }
  }

  [Fact]
  public void carSkinIsPutOnTheMergedMeshAndSkyAndMountainsFollow() {
    Drive.car = 3;
    var car = drive();
    run("place 100 5 0");
    Assert.NotNull(car.transform.FindChild("car3(Clone)"));
    Assert.False(car.GetComponent<Renderer>().enabled);
    var mesh = car.GetComponent<MeshCollider>().sharedMesh;
    // The merged mesh has 9 vertices and 9 triangle indices, and the mesh filter holds that same
    // instance.
    Assert.Equal(new[] { 9, 9 }, new[] { mesh.vertices.Length, mesh.triangles.Length });
    Assert.Same(car.GetComponent<MeshFilter>().mesh, mesh);
    // After the car is placed at x 100, the sky is expected at 90 and the mountain at 80.
    Assert.Equal(new[] { 90f, 80f }, new[] { "sky(Clone)", "mountain(Clone)" }.Select(n => PlayerLoop.objects.First(o => o && o.name == n).transform.position.x));
  }

  [Fact]
  public void quittingEndsTheAnalyticsSession() {
    drive();
    Application.Quit();
    Assert.Contains("Analytics: session end", printed);
  }
}
