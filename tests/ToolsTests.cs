/*
 * Tests standalone tool components that are built by hand in code: a log console, a per-frame
 * debug text, click raycasting, a NavMesh agent wrapper, a root-motion relay and a
 * spline-following race AI. Go and Ui build the objects. The tests then advance time with Wait and
 * EngineLoop.Frame and check the components' fields and static state.
 */
using EVP;
using FluffyUnderware.Curvy;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

// Components no scene holds, made on an inactive object, filled, then activated as a scene load would.
public class ToolsTests : GameTest
{
    /// <summary>
    /// The coordinates are applied as a world position after parenting; the parent's transform is
    /// not taken into account.
    /// </summary>
    static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    static T Ui<T>(string name, Transform parent) where T : Component
    {
        GameObject go = Go(name, parent);
        // The RectTransform is added before the UI component, so the component is created on a UI
        // transform.
        go.AddComponent<RectTransform>();
        return go.AddComponent<T>();
    }

    [Fact]
    public void ConsoleMirrorsColouredLinesTrimsShowsFpsAndCollapses()
    {
        GameObject root = Go("Console");
        root.SetActive(false);
        root.AddComponent<RectTransform>().sizeDelta = new Vector2(300, 200);
        ConsoleUI console = root.AddComponent<ConsoleUI>();
        root.AddComponent<Image>();
        // No ScrollRect is added here. It is expected to be present once ConsoleUI has been added.
        ScrollRect scroll = root.GetComponent<ScrollRect>();
        scroll.content = Ui<RectTransform>("Content", root.transform);
        scroll.verticalScrollbar = Ui<Scrollbar>("V", root.transform);
        scroll.horizontalScrollbar = Ui<Scrollbar>("H", root.transform);
        console.consoleText = Ui<Text>("Log", scroll.content);
        console.fpsText = Ui<Text>("Fps", root.transform);
        console.showHideButton = Ui<Button>("ShowHide", root.transform);
        console.showHideButton.GetComponent<RectTransform>().sizeDelta = new Vector2(80, 30);
        console.showHideButton.onClick.AddListener(console.ShowHide);
        // With a limit of two lines, logging three drops the oldest. Only the warning and the
        // error remain, each wrapped in its own colour tag.
        console.maxLines = 2;
        root.SetActive(true);

        Debug.Log("a");
        Debug.LogWarning("b");
        Debug.LogError("c");
        Assert.Equal(" <color=#FFEB04>/> b</color>\n <color=#FF0000>/> c</color>", console.consoleText.text);

        Wait(0.5f);
        // Half a second is too short for a reading, so placeholders are shown. After 1.1 seconds
        // the reading is 50 frames per second, which matches 1000 / 50 = 20 ms per frame, shown in
        // green.
        Assert.Equal("FPS: -- (-- ms)", console.fpsText.text);
        Wait(0.6f);
        Assert.Equal("FPS: 50 (20 ms)", console.fpsText.text);
        Assert.Equal(Color.green, console.fpsText.color);

        console.showHideButton.onClick.Invoke();
        // Collapsing keeps the width but cuts the height to the button's 30, and hides the log
        // content and the FPS text. A second click restores the 200 height.
        Assert.Equal(new Vector2(300, 30), console.rectTransform.sizeDelta);
        Assert.False(scroll.content.gameObject.activeSelf);
        Assert.False(console.fpsText.enabled);
        console.showHideButton.onClick.Invoke();
        Assert.Equal(new Vector2(300, 200), console.rectTransform.sizeDelta);
        Assert.True(scroll.content.gameObject.activeSelf);
    }

    [Fact]
    public void FrameConsoleShowsOnlyTheLinesLoggedSinceTheLastFrame()
    {
        Text text = Go("FrameConsole").AddComponent<DebugUIConsole>().GetComponent<Text>();
        DebugUIConsole.Log("x={0}", 1);
        // The object overload prints its text as is, so the braces are not read as a format.
        DebugUIConsole.Log((object)"{y}");
        EngineLoop.Frame();
        // Each frame shows only the lines logged since the previous frame, and a frame with no
        // logs empties the text.
        Assert.Equal("x=1\n{y}\n", text.text);
        DebugUIConsole.Log("z");
        EngineLoop.Frame();
        Assert.Equal("z\n", text.text);
        EngineLoop.Frame();
        Assert.Equal("", text.text);
    }

    [Fact]
    public void ClickOnTheMaskExposesTheHitAndMovesTheTargetAMissClearsIt()
    {
        Go("Camera", null, 3, 1, 0).AddComponent<Camera>().gameObject.tag = "MainCamera";
        GameObject wall = Go("Wall", null, 3, 1, 10);
        wall.layer = 9;
        // The camera looks down +z from (3,1,0). The wall's 2-unit box has its front face at z =
        // 9, and its layer is expected to pass the Building mask.
        wall.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        GameObject go = Go("ClickPoint");
        go.SetActive(false);
        ClickPoint click = go.AddComponent<ClickPoint>();
        click.layerMask = LayerMask.GetMask("Building");
        click.targetObject = Go("Target").transform;
        click.OnHit = new ClickPoint.ClickPointEvent();
        int hits = 0;
        click.OnHit.AddListener(p => hits++);
        go.SetActive(true);
        Input.mousePosition = new Vector3(400, 300, 0);

        Input.SetMouseButton(0, true);
        EngineLoop.Frame();
        // Pressing the button records nothing. The hit is taken when the button is released.
        Assert.False(ClickPoint.hasHit);
        Input.SetMouseButton(0, false);
        EngineLoop.Frame();
        Assert.True(ClickPoint.hasHit);
        // The hit lies on the wall's front face at z = 9 with its height set to 0. The target is
        // moved to the same point, and OnHit fires once.
        Assert.Equal(new Vector3(3, 0, 9), ClickPoint.point);
        Assert.Same(wall, ClickPoint.go);
        Assert.Equal(9, ClickPoint.layer);
        Assert.Equal(new Vector3(3, 0, 9), click.targetObject.position);
        Assert.Equal(1, hits);

        // With the wall moved out of the mask, the next click misses. That clears hasHit and does
        // not fire OnHit again.
        wall.layer = 0;
        Input.SetMouseButton(0, true);
        EngineLoop.Frame();
        Input.SetMouseButton(0, false);
        EngineLoop.Frame();
        Assert.False(ClickPoint.hasHit);
        Assert.Equal(1, hits);
    }

    [Fact]
    public void DestinationCopiesThePathAndStopClearsIt()
    {
        GameObject root = Go("Walker", null, 0, 0, 0);
        root.SetActive(false);
        GameObject child = Go("Agent", root.transform);
        DalnomexNavMeshAgent walker = root.AddComponent<DalnomexNavMeshAgent>();
        walker.agent = child.AddComponent<NavMeshAgent>();
        root.SetActive(true);

        Assert.True(walker.SetDestination(new Vector3(3, 0, 4)));
        // The path is a straight line from the origin to (3,0,4), so its length is sqrt(9 + 16) =
        // 5.
        Assert.Equal(new[] { Vector3.zero, new Vector3(3, 0, 4) }, walker.path.corners);
        Assert.Equal(5f, walker.path.length);
        Assert.True(walker.hasPath);
        Assert.Equal(new Vector3(3, 0, 4), walker.destination);
        walker.Pause();
        Assert.Equal(Vector3.zero, walker.desiredVelocity);
        walker.Resume();
        // After Resume, the desired velocity is the unit direction (3/5, 0, 4/5) times the agent's
        // speed. While paused it is zero.
        Assert.Equal(new Vector3(0.6f, 0, 0.8f) * walker.speed, walker.desiredVelocity);

        walker.Stop();
        Assert.False(walker.hasPath);
        Assert.Empty(walker.path.corners);
        Assert.True(walker.isDone);
        // Deactivating the wrapper's object also disables the child NavMeshAgent.
        root.SetActive(false);
        Assert.False(walker.agent.enabled);
    }

    [Fact]
    public void RootMotionReachesOnMoveScaledByTheAnimatorSpeed()
    {
        GameObject go = Go("Walker");
        go.SetActive(false);
        Animator animator = go.AddComponent<Animator>();
        DalnomexAnimatorController controller = go.AddComponent<DalnomexAnimatorController>();
        controller.animator = animator;
        controller.animatorSpeed = 2f;
        controller.onMove = new DalnomexAnimatorController.AnimatorControllerEvent();
        Vector3 moved = Vector3.zero;
        controller.onMove.AddListener(() => moved += controller.deltaPosition);
        go.SetActive(true);

        // Each frame carries (0,0,1) of root motion, scaled by the speed of 2 to a deltaPosition
        // of (0,0,2). Summed over two frames, onMove sees (0,0,4), and rootPosition ends at
        // (0,0,2).
        animator.SetRootMotion(new Vector3(0, 0, 1), Quaternion.identity);
        EngineLoop.Frame();
        EngineLoop.Frame();
        Assert.Equal(new Vector3(0, 0, 4), moved);
        Assert.Equal(new Vector3(0, 0, 2), controller.rootPosition);
        // The object stays at the origin, so the motion is only reported through onMove and not
        // applied to the transform.
        Assert.Equal(Vector3.zero, go.transform.position);
    }

    [Fact]
    public void RaceCarAimsTwoControlPointsAheadAndMovesOnAtEachControlPoint()
    {
        CurvySpline track = Go("Track").AddComponent<CurvySpline>();
        track.Closed = true;
        Vector3[] points = { new Vector3(0, 0, 0), new Vector3(0, 0, 50), new Vector3(0, 0, 100), new Vector3(50, 0, 100), new Vector3(50, 0, 0) };
        foreach (Vector3 p in points)
            Go("CP", track.transform, p.x, p.y, p.z).AddComponent<CurvySplineSegment>();

        GameObject car = Go("Car", null, 0, 0, 5);
        car.SetActive(false);
        // The Rigidbody is read without being added, so it is expected to come with
        // VehicleController.
        car.AddComponent<VehicleController>().maxDriveForce = 5000;
        car.GetComponent<Rigidbody>().mass = 1000;
        GameObject agent = Go("Agent", car.transform);
        agent.AddComponent<VehicleNavMeshAgent>().agent = agent.AddComponent<NavMeshAgent>();
        VehicleRaceAI ai = car.AddComponent<VehicleRaceAI>();
        ai.trackPath = track;
        car.SetActive(true);

        EngineLoop.Frame();
        // The car starts at z = 5, between control points 0 and 1. It aims at point 2, two control
        // points ahead of the start of its segment.
        Assert.Equal(points[2], ai.destination);
        Wait(2f);
        Assert.True(car.transform.position.z > 10f);
        Wait(6f);
        // After eight seconds the car has passed control point 1, so its target has moved on by
        // one, to point 3.
        Assert.Equal(points[3], ai.destination);
    }
}
