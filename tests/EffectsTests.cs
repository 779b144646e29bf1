/*
 * Drive each visual and audio effect component on bare GameObjects built by Make, then advance the
 * host clock and check the transform, material, animation or audio state the component leaves.
 * Each test begins with Phone.Reset before building its objects. Host.Step advances single frames,
 * or a given time step, and Host.Run covers spans of seconds. Expected values follow from the
 * settings each test assigns, such as fade times, life time or marker positions, and are traced
 * below where the number is not obvious.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectsTests
{
    /// <summary>
    /// Reuses a component the new object already has. This matters for Transform, because every
    /// GameObject carries one and AddComponent cannot add a second. A null parent leaves the object
    /// at the root of the scene.
    /// </summary>
    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent) go.transform.SetParent(parent, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// One-pixel textures told apart only by name, which is what the frame test reads back.
    /// </summary>
    static Texture Tex(string name) => new Texture2D(1, 1) { name = name };

    [Fact]
    public void ModelAnimationPlaysPausesResumesAndPlaysBackItsClips()
    {
        Phone.Reset();
        var anim = Make<Animation>("Model");
        var clips = new[] { new AnimationClip { name = "walk", length = 2 }, new AnimationClip { name = "run", length = 3 } };
        foreach (var c in clips) anim.AddClip(c, c.name);
        var model = Make<eModelAnimation>("Controller");
        model.animationObject = anim.gameObject;
        model.animationClip = clips;

        // Setting run's time to 1 beforehand shows that Play starts the clip from time 0 rather
        // than resuming at 1.
        anim["run"].time = 1;
        model.Play(1);
        Assert.True(anim.IsPlaying("run"));
        Assert.Equal((1f, 0f), (anim["run"].speed, anim["run"].time));
        model.Pause();
        Assert.Equal(0f, anim["run"].speed);
        model.Continue();
        Assert.Equal(1f, anim["run"].speed);

        // PlayBack on clip 0 stops run and plays walk in reverse from its end: speed -1 and time
        // 2, which is the clip's length.
        model.PlayBack(0);
        Assert.True(anim.IsPlaying("walk") && !anim.IsPlaying("run"));
        Assert.Equal((-1f, 2f), (anim["walk"].speed, anim["walk"].time));
        // Index 2 is past the two clips. Walk is still playing afterwards.
        model.Play(2);
        Assert.True(anim.IsPlaying("walk"));
    }

    [Fact]
    public void FrameAnimationStepsThroughFramesSortedByNameForwardBackwardAndLooping()
    {
        Phone.Reset();
        var r = Make<MeshRenderer>("Frames");
        var frames = r.gameObject.AddComponent<eFrameAnimation>();
        frames._tex = new List<Texture> { Tex("a"), Tex("c"), Tex("b") };
        frames.autoPlay = true;
        // Shown advances the clock in 0.1-second steps and reports the main texture's name, or
        // null when none is set.
        string Shown(int steps) { for (int i = 0; i < steps; i++) Host.Step(0.1f); return r.material.mainTexture?.name; }

        Assert.Equal("b", Shown(1));
        Assert.Equal("a", Shown(1));
        Assert.Equal("a", Shown(3));
        Assert.Equal(2f / 3f, frames.GetCurrentPos());
        // Playback reverses direction from the frame now shown. One step gives b, and three more
        // come to rest on c.
        frames.Playback();
        Assert.Equal("b", Shown(1));
        Assert.Equal("c", Shown(3));
        frames.loop = true;
        Assert.Equal("c", Shown(1));
        frames.Play();
        Assert.Equal("c", Shown(3));
        frames.isMask = true;
        Assert.Equal("c", Shown(1));
        // In mask mode the _Mask slot holds a second frame beside the main texture: b while c is
        // shown.
        Assert.Equal("b", r.material.GetTexture("_Mask").name);
    }

    [Fact]
    public void FadeTweenFadesEveryChildRendererInTheFirstOnesColour()
    {
        Phone.Reset();
        var first = Make<MeshRenderer>("Fade");
        first.material.color = new Color(1, 0, 0, 1);
        var child = Make<MeshRenderer>("Child", first.transform);
        child.material.color = new Color(0, 0, 1, 1);
        var fade = first.gameObject.AddComponent<eFadeTween>();
        fade.outTime = 0.5f;
        // After one frame the child already shows the first renderer's red at zero alpha. The
        // tween therefore starts hidden and overwrites each child's own colour with the first
        // renderer's.
        Host.Step();
        Assert.Equal(new Color(1, 0, 0, 0), child.material.color);

        fade.FadeIn();
        // The asserts imply a fade-in of about one second: near half alpha at 0.5 s and full alpha
        // by 1.1 s.
        Host.Run(0.5f);
        Assert.InRange(child.material.color.a, 0.45f, 0.55f);
        Host.Run(0.6f);
        Assert.Equal(new Color(1, 0, 0, 1), child.material.color);
        fade.FadeOut();
        // FadeOut uses outTime 0.5, so a quarter second lands near half alpha, and 0.55 s reaches
        // zero.
        Host.Run(0.25f);
        Assert.InRange(first.material.color.a, 0.45f, 0.55f);
        Host.Run(0.3f);
        Assert.Equal(0f, first.material.color.a);

        // A fade-in started halfway through a fade-out takes over from it.
        fade.FadeOut();
        Host.Run(0.25f);
        fade.FadeIn();
        Host.Run(0.5f);
        Assert.InRange(first.material.color.a, 0.45f, 0.55f);
        Host.Run(0.6f);
        Assert.Equal(1f, first.material.color.a);
    }

    [Fact]
    public void ProductsStartHiddenThenFlyInOneByOneShowAndFlyOutFading()
    {
        Phone.Reset();
        var anim = Make<eProductsAnimation>("Products");
        // Marker positions on x: begin at -1, show at 0, end at 1. These are the positions the
        // asserts check at each stage.
        foreach (var (n, x) in new[] { ("begin", -1f), ("show", 0f), ("end", 1f) })
            Make<Transform>(n, anim.transform).localPosition = new Vector3(x, 0, 0);
        var products = new[] { "P1", "P2" }.Select(n => Make<MeshRenderer>(n, anim.transform)).ToArray();
        anim.productsObject = products.Select(p => p.gameObject.AddComponent<eProducts>()).ToArray();
        (anim.inTime, anim.outTime, anim.showSpeed) = (0.5f, 0.5f, 10f);
        // One frame after start, every product renderer is disabled, which is the hidden state
        // before Play.
        Host.Step();
        Assert.All(products, p => Assert.False(p.enabled));

        anim.Play();
        Assert.Equal(new Vector3(-1, 0, 0), products[0].transform.localPosition);
        Host.Run(0.45f);
        Assert.Equal(Vector3.zero, products[0].transform.localPosition);
        Assert.Equal(1f, products[0].material.color.a);
        Assert.False(products[1].enabled);
        // The second product is enabled only after about half a second, once the first has come
        // in, so the products enter one at a time.
        Host.Run(0.1f);
        Assert.True(products[1].enabled);
        Host.Run(0.5f);
        // On its way out, the first product's alpha lies strictly between 0 and 1. By the end it
        // sits at x 1 and is fully transparent.
        Assert.InRange(products[0].material.color.a, 0.01f, 0.99f);
        Host.Run(0.5f);
        Assert.Equal(new Vector3(1, 0, 0), products[0].transform.localPosition);
        Assert.Equal(0f, products[0].material.color.a);
    }

    [Fact]
    public void ShadowFollowsItsObjectAcrossTheFloorAtItsOwnHeight()
    {
        Phone.Reset();
        var floor = new GameObject("Floor");
        floor.transform.position = new Vector3(0, 1, 0);
        var shadow = Make<eModelShadow>("Shadow", floor.transform);
        shadow.transform.localPosition = new Vector3(0, 0.1f, 0);
        var ball = new GameObject("Ball").transform;
        ball.position = new Vector3(2, 5, 3);
        shadow.followTransform = ball;
        // The shadow takes the followed object's x and z in the floor's space but keeps its own
        // local height. The ball at (2,5,3) over a floor at y 1 is at local (2,4,3), which becomes
        // (2, 0.1, 3).
        Host.Step();
        Assert.Equal(new Vector3(2, 0.1f, 3), shadow.transform.localPosition);
        // With nothing to follow, the shadow stays where it was when the ball moves.
        shadow.followTransform = null;
        ball.position = Vector3.zero;
        Host.Step();
        Assert.Equal(new Vector3(2, 0.1f, 3), shadow.transform.localPosition);
    }

    [Fact]
    public void BillboardTurnsToTheCameraAboutYOnlyAndEasesToRestWhenOff()
    {
        Phone.Reset();
        Host.MainCamera = Make<Camera>("Camera");
        Host.MainCamera.transform.position = new Vector3(10, 5, 0);
        var board = Make<eBillborad>("Board");
        // The camera is at (10,5,0) and the board is at the origin. Turning about Y only leaves
        // forward along +x with no y part, even though the camera is above.
        Host.Step();
        var f = board.transform.forward.normalized;
        Assert.Equal(1f, f.x, 3);
        Assert.Equal(0f, f.y, 3);
        // Switched off, the board eases back over three seconds until it faces -z.
        board.OnBillborad(false);
        Host.Run(3f);
        Assert.Equal(new Vector3(0, 0, -1), board.transform.forward.normalized, new Vec());
    }

    /// <summary>
    /// Treats vectors as equal within a distance of 1e-3. GetHashCode is constant, so close but
    /// unequal vectors never differ in hash.
    /// </summary>
    class Vec : IEqualityComparer<Vector3>
    {
        public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 1e-3f;
        public int GetHashCode(Vector3 v) => 0;
    }

    [Fact]
    public void LoadingAnimationPicksTheSheetCellFromTheClock()
    {
        Phone.Reset();
        var loading = Make<LoadingAnimation>("Loader");
        var plane = Make<MeshRenderer>("Loading", loading.transform);
        Host.Step(0.25f);
        // Scale (0.25, 0.5) is one cell of a sheet four cells wide and two high. The offset moves
        // from (0.75, 0.5) at 0.25 s to (0.5, 0) at 0.5 s.
        Assert.Equal((new Vector2(0.25f, 0.5f), new Vector2(0.75f, 0.5f)), (plane.material.mainTextureScale, plane.material.mainTextureOffset));
        Host.Step(0.25f);
        Assert.Equal(new Vector2(0.5f, 0), plane.material.mainTextureOffset);
    }

    [Theory]
    [InlineData(true, 0.25f, 1f, 1f)]
    [InlineData(false, 2f, 0.5f, 0.25f)]
    public void ObjectDestroyFadesOverItsLastSecondsAtMostItsLifeThenGoesIfAsked(bool destroy, float fadeTime, float atHalf, float atThreeQuarters)
    {
        Phone.Reset();
        var r = Make<MeshRenderer>("Effect");
        var d = r.gameObject.AddComponent<ObjectDestroy>();
        (d._isDestroy, d.lastTime, d.fadeOut, d.fadeTime) = (destroy, 1f, true, fadeTime);
        Host.Step(0.25f);
        Host.Step(0.25f);
        Assert.Equal(atHalf, r.material.color.a);
        Host.Step(0.25f);
        Assert.Equal(atThreeQuarters, r.material.color.a);
        Host.Step(0.25f);
        Assert.Equal(0f, r.material.color.a);
        // Unity's bool conversion of a destroyed object is false, so the object survives only when
        // _isDestroy is off.
        Assert.Equal(!destroy, (bool)r.gameObject);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ShurikenEffectGoesWhenItsParticlesAreDone(bool onlyDeactivate)
    {
        Phone.Reset();
        var fx = Make<WFX_AutoDestructShuriken>("Fx");
        fx.OnlyDeactivate = onlyDeactivate;
        // Still active at 0.9 s. By 1.1 s it is either destroyed or, with OnlyDeactivate, kept but
        // inactive.
        Host.Run(0.9f);
        Assert.True(fx.gameObject.activeSelf);
        Host.Run(0.2f);
        Assert.Equal(onlyDeactivate, (bool)fx.gameObject);
        if (onlyDeactivate) Assert.False(fx.gameObject.activeSelf);
    }

    [Fact]
    public void ForceFieldKeepsCollisionHitsOnlyWhenTouchIsOnAndNotTooOftenThenFadesThem()
    {
        Phone.Reset();
        var field = Make<Forcefield_Mobile>("Field");
        field.shield = Make<MeshRenderer>("Shield", field.transform).gameObject;
        field.shield.AddComponent<MeshFilter>();
        // ReactSpeed 0 puts no wait between accepted hits.
        field.ReactSpeed = 0;
        Host.Step();
        var mat = field.shield.GetComponent<Renderer>().material;
        // Hit searches the six _Pos_ slots for the contact at (1,2,3). When no slot holds it, Hit
        // returns the zero vector, so w reads 0.
        Vector4 Hit() => Enumerable.Range(0, 6).Select(i => mat.GetVector(Shader.PropertyToID("_Pos_" + i)))
            .FirstOrDefault(v => v.x == 1 && v.y == 2 && v.z == 3);
        var hit = new Collision(new ContactPoint(new Vector3(1, 2, 3)));

        // CollisionEnter is still off, so this first hit leaves no trace.
        field.SendMessage("OnCollisionEnter", hit);
        Host.Step();
        Assert.Equal(0f, Hit().w);
        field.CollisionEnter = true;
        field.SendMessage("OnCollisionEnter", hit);
        Host.Step();
        // Once a hit is accepted, its strength in w starts just under 1 and, after a second, has
        // faded to near 0.
        Assert.InRange(Hit().w, 0.8f, 0.99f);
        Host.Run(1f);
        Assert.InRange(Hit().w, 0.01f, 0.2f);
        // With ReactSpeed 100, a new hit this soon after the last one is not taken, so w stays
        // faded.
        field.ReactSpeed = 100;
        field.SendMessage("OnCollisionEnter", new Collision(new ContactPoint(new Vector3(1, 2, 3))));
        Host.Step();
        Assert.InRange(Hit().w, 0.01f, 0.2f);
    }

    [Fact]
    public void ShaderColourOpensBothTintsToAThirdKeepingTheirHue()
    {
        Phone.Reset();
        var s = Make<setshadercolor>("Tint");
        s.mat_1 = Make<MeshRenderer>("A");
        s.mat_2 = Make<MeshRenderer>("B");
        s.mat_1.material.SetColor("_TintColor", new Color(0.2f, 0.4f, 0.6f, 1));
        // Open keeps mat_1's tint hue and sets its alpha to 0.3. mat_2, whose tint was never set,
        // ends white at 0.3.
        s.Open();
        Assert.Equal(new Color(0.2f, 0.4f, 0.6f, 0.3f), s.mat_1.material.GetColor("_TintColor"));
        Assert.Equal(new Color(1, 1, 1, 0.3f), s.mat_2.material.GetColor("_TintColor"));
    }

    [Fact]
    public void SynCameraCopiesTheMainCamerasLensEveryFrame()
    {
        Phone.Reset();
        Host.MainCamera = Make<Camera>("Main");
        var other = Make<Camera>("Other");
        var syn = Make<synCamera>("Syn");
        (syn.mCamera, syn.oCamera) = (other, other);
        var m = Matrix4x4.identity;
        (Host.MainCamera.fieldOfView, Host.MainCamera.nearClipPlane, Host.MainCamera.farClipPlane, Host.MainCamera.projectionMatrix) = (40, 0.05f, 50, m);
        Host.Step();
        // Only the field of view changes on the second frame, so the copy must repeat every frame
        // to reach 35.
        Host.MainCamera.fieldOfView = 35;
        Host.Step();
        Assert.Equal((35f, 0.05f, 50f, m), (other.fieldOfView, other.nearClipPlane, other.farClipPlane, other.projectionMatrix));
    }

    [Fact]
    public void SurfPlaysItsClipAsAOneShot()
    {
        Phone.Reset();
        var surf = Make<surfScript>("Surf");
        (surf.audioSource, surf.ac) = (surf.gameObject.AddComponent<AudioSource>(), new AudioClip());
        // The clip goes out as a one-shot, so the source's own clip stays null.
        surf.PlayAudioSource();
        Assert.Same(surf.ac, surf.audioSource.lastOneShot);
        Assert.Null(surf.audioSource.clip);
    }

    [Fact]
    public void BaseballFliesToTheBatterBackToTheScreenThenDropsAndGoes()
    {
        Phone.Reset();
        var ball = Make<Baseball>("Ball");
        var rb = ball.GetComponent<Rigidbody>();
        rb.useGravity = false;
        (ball.pointA, ball.pointB) = (new GameObject("A").transform, new GameObject("B").transform);
        ball.pointB.position = new Vector3(0, 0, 10);
        Host.Run(0.5f);
        // Before entry is set, the ball stays at the origin.
        Assert.Equal(Vector3.zero, ball.transform.position);

        ball.entry = true;
        // After entry, the ball heads out along x, turns to HittingBall within a second, and comes
        // back past the origin to negative x.
        Host.Run(0.5f);
        Assert.InRange(ball.transform.position.x, 1f, 2f);
        Host.Run(0.5f);
        Assert.Equal(BaseBallStatus.HittingBall, ball.baseballStatus);
        Host.Run(0.3f);
        Assert.True(ball.transform.position.x < 0);
        Host.Run(0.7f);
        // Back near the origin in the Destroy state. Two seconds later gravity is on, and 2.1 s
        // after that the object is gone.
        Assert.Equal(BaseBallStatus.Destroy, ball.baseballStatus);
        Assert.True(Vector3.Distance(ball.transform.position, Vector3.zero) <= 1);
        Host.Run(2f);
        Assert.True(rb.useGravity);
        Host.Run(2.1f);
        Assert.False(ball);
    }

    [Fact]
    public void AudioPlayerAutoPlaysItsClipAndASetClipWins()
    {
        Phone.Reset();
        var player = Make<eAudioPlayer>("Audio");
        var source = player.GetComponent<AudioSource>();
        (player.audioClip, player.autoPlay) = (new AudioClip { name = "own" }, true);
        // With autoPlay, the first frame starts audioClip on the component's AudioSource.
        Host.Step();
        Assert.True(source.isPlaying);
        Assert.Same(player.audioClip, source.clip);
        player.Pause();
        Assert.False(source.isPlaying);
        var other = new AudioClip { name = "other" };
        // SetClip replaces the source's clip for the next Play.
        player.SetClip(other);
        player.Play();
        Assert.True(source.isPlaying);
        Assert.Same(other, source.clip);
        player.Stop();
        Assert.False(source.isPlaying);
        // With the source's clip cleared, Play falls back to audioClip.
        source.clip = null;
        player.Play();
        Assert.Same(player.audioClip, source.clip);
    }
}
