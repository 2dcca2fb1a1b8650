/*
 * Checks that networked scripts send their owner's state and that remote copies ease toward what
 * they receive. Each test joins a room and registers a prefab in EngineHost.Resources. It makes a
 * local copy with PhotonNetwork.Instantiate and a copy owned by an added player, Bob, with
 * PhotonCloud.Instantiate. The local view's lastSerialized data, or hand-made data, is then fed
 * into the remote view with PhotonCloud.Serialize. Assertions compare positions and angles after
 * fixed frame counts, so changing an easing rate or the serialized layout changes the expected
 * numbers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class NetworkTests : Scene
{
    // A network prefab whose view observes the given script, registered for PhotonNetwork.Instantiate.
    static void NetworkPrefab<T>(string name) where T : Component
    {
        EngineHost.Resources[name] = EngineHost.Prefab(name, go =>
        {
            var view = go.AddComponent<PhotonView>();
            view.observed = go.AddComponent<T>();
        });
    }

    [Theory]
    [InlineData(typeof(PlayerNetworkScript))]
    [InlineData(typeof(BotNetworkScript))]
    public void OwnerStreamsPositionAndRemoteCopyMovesTowardIt(System.Type script)
    {
        JoinNewRoom();
        // Both scripts use the same prefab; the local copy stays where it was made and the remote
        // copy starts at the origin.
        EngineHost.Resources["Body"] = EngineHost.Prefab("Body", go => go.AddComponent<PhotonView>().observed = go.AddComponent(script));
        GameObject mine = PhotonNetwork.Instantiate("Body", new Vector3(5, 0, 0), Quaternion.Euler(0, 90, 0), 0);
        GameObject remote = PhotonCloud.Instantiate(PhotonCloud.AddPlayer("Bob"), "Body", Vector3.zero, Quaternion.identity);
        Frames(10);
        Assert.Equal(new Vector3(5, 0, 0), mine.transform.position);

        // After one frame the remote copy has covered a tenth of the way to x = 5, and by 120
        // frames it has arrived with the 90 degree heading.
        PhotonCloud.Serialize(remote.GetPhotonView(), mine.GetPhotonView().lastSerialized);
        Frames(1);
        Assert.Equal(0.5f, remote.transform.position.x, 3);
        Frames(120);
        Assert.Equal(5f, remote.transform.position.x, 3);
        Assert.Equal(90f, remote.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void InterpolationGlidesARemoteBodyBetweenReceivedPositions()
    {
        JoinNewRoom();
        EngineHost.Resources["Ball"] = EngineHost.Prefab("Ball", go =>
        {
            go.AddComponent<Rigidbody>();
            go.AddComponent<PhotonView>().observed = go.AddComponent<PlayerNetworkInterpolation>();
        });
        GameObject remote = PhotonCloud.Instantiate(PhotonCloud.AddPlayer("Bob"), "Ball", Vector3.zero, Quaternion.identity);
        Frames(30);
        // After a single update to z = 10, the body is about halfway there after 15 frames and has
        // arrived after 30 more.
        PhotonCloud.Serialize(remote.GetPhotonView(), new object[] { new Vector3(0, 0, 10) });
        Frames(15);
        Assert.InRange(remote.rigidbody.position.z, 4f, 6f);
        Frames(30);
        Assert.Equal(10f, remote.rigidbody.position.z, 3);
    }

    [Fact]
    public void AimTurnsTheOwnersSpineAndRemoteCopiesFollow()
    {
        JoinNewRoom();
        EngineHost.Resources["Spine"] = EngineHost.Prefab("Player", go =>
        {
            new GameObject("FPSCamera").transform.parent = go.transform;
            var spine = new GameObject("Spine");
            spine.transform.parent = go.transform;
            spine.AddComponent<PhotonView>().observed = spine.AddComponent<CharacterBodyModifier>();
        });
        GameObject mine = PhotonNetwork.Instantiate("Spine", Vector3.zero, Quaternion.identity, 0);
        GameObject remote = PhotonCloud.Instantiate(PhotonCloud.AddPlayer("Bob"), "Spine", Vector3.zero, Quaternion.identity);
        // Two frames of mouse input turn the local spine 30 degrees in both y and z, and eight
        // idle frames leave it there.
        Input.SetAxis("Mouse X", 1f);
        Input.SetAxis("Mouse Y", 1f);
        Frames(2);
        Input.SetAxis("Mouse X", 0f);
        Input.SetAxis("Mouse Y", 0f);
        Frames(8);
        Transform spine = mine.transform.Find("Spine");
        Assert.Equal(30f, spine.localEulerAngles.y, 2);
        Assert.Equal(30f, spine.localEulerAngles.z, 2);

        PhotonCloud.Serialize(remote.transform.Find("Spine").GetComponent<PhotonView>(), spine.GetComponent<PhotonView>().lastSerialized);
        Frames(120);
        Assert.Equal(30f, remote.transform.Find("Spine").localEulerAngles.z, 1);
        Assert.Equal(30f, remote.transform.Find("Spine").localEulerAngles.y, 1);
        // The second value drives the y angle. From 30 toward 350, the remote moves a tenth of the
        // 40 degree gap in one frame.
        PhotonCloud.Serialize(remote.transform.Find("Spine").GetComponent<PhotonView>(), new object[] { 30f, 350f });
        Frames(1);
        Assert.Equal(26f, remote.transform.Find("Spine").localEulerAngles.y, 1);   // 40 degrees back through 0, not 320 forward
    }

    [Fact]
    public void SpineRotationIsSentAndRemoteSpineEasesToIt()
    {
        JoinNewRoom();
        NetworkPrefab<PlayerSpineNetworkScript>("Spine");
        GameObject mine = PhotonNetwork.Instantiate("Spine", Vector3.zero, Quaternion.identity, 0);
        GameObject remote = PhotonCloud.Instantiate(PhotonCloud.AddPlayer("Bob"), "Spine", Vector3.zero, Quaternion.identity);
        foreach (GameObject spine in new[] { mine, remote })   // each under a body turned 90 degrees
        {
            spine.transform.parent = Make<Transform>("Body").transform;
            spine.transform.parent.rotation = Quaternion.Euler(0, 90, 0);
        }
        // The spine is tilted in local space under the turned parent; the value sent equals that
        // local rotation, not the world one.
        mine.transform.localRotation = Quaternion.Euler(25, 0, 0);
        Frames(10);
        Assert.Equal(Quaternion.Euler(25, 0, 0), (Quaternion)mine.GetPhotonView().lastSerialized.Single());

        // Both spines sit under parents turned the same way, so after easing their world rotations
        // agree within a degree.
        PhotonCloud.Serialize(remote.GetPhotonView(), mine.GetPhotonView().lastSerialized);
        Frames(120);
        Assert.Equal(0f, Quaternion.Angle(mine.transform.rotation, remote.transform.rotation), 1);
    }

    [Fact]
    public void NetCameraIsRemovedFromOtherPlayers()
    {
        JoinNewRoom();
        EngineHost.Resources["Cam"] = EngineHost.Prefab("Cam", go =>
        {
            go.AddComponent<PhotonView>();
            go.AddComponent<Camera>();
            go.AddComponent<NetCamera>();
        });
        GameObject mine = PhotonNetwork.Instantiate("Cam", Vector3.zero, Quaternion.identity, 0);
        GameObject other = PhotonCloud.Instantiate(PhotonCloud.AddPlayer("Bob"), "Cam", Vector3.zero, Quaternion.identity);
        Frames(2);
        // The owner's camera stays enabled. The copy made for Bob is destroyed, which Unity's bool
        // conversion reports as false.
        Assert.True(mine && mine.camera.enabled);
        Assert.False(other);
    }

    [Fact]
    public void BoomSoundRemovesItselfOverTheNetworkAfterOneSecond()
    {
        JoinNewRoom();
        EngineHost.Resources["BoomSound"] = EngineHost.Prefab("BoomSound", go =>
        {
            go.AddComponent<PhotonView>();
            go.AddComponent<BoomSoundDestroyer>();
        });
        GameObject boom = PhotonNetwork.Instantiate("BoomSound", Vector3.zero, Quaternion.identity, 0);
        // The object is still present after 50 frames and gone after 70, and its removal went out
        // as a Destroy message naming it.
        Frames(50);
        Assert.True(boom);
        Frames(20);
        Assert.False(boom);
        Assert.Contains(PhotonCloud.Sent, m => m.kind == "Destroy" && m.name == boom.name);
    }
}
