/*
 * Checks MD5Wrapper against the standard digests of known inputs, and round-trips maps through
 * XmlEditor's file: writing, listing names, reading bunker transforms and types, and deleting. The
 * file at XmlEditor.filepath is removed before and after, so no run sees data from another.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StorageTests : Scene
{
    [Fact]
    public void Md5IsLowercaseHexWithEveryBytePadded()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Wrapper.Md5Sum("abc")); // 0x01 in the second byte
        // Empty input still yields the full 32-character digest.
        Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", MD5Wrapper.Md5Sum(""));
    }

    [Fact]
    public void SavedMapReadsBackBunkerByBunkerAndCanBeDeleted()
    {
        // Starts without a file so the first write has to create it.
        File.Delete(XmlEditor.filepath);
        try
        {
            var positions = new[] { new Vector3(1.5f, 0, -2), new Vector3(4, 0.25f, 8) };
            var rotations = new[] { new Vector3(0, 90, 0), new Vector3(0, 45.5f, 10) };
            XmlEditor.WriteToXml("Default", new[] { Vector3.zero }, new[] { Vector3.zero }, new[] { "Wall" }, 1);
            Assert.True(File.Exists(XmlEditor.filepath));
            XmlEditor.WriteToXml("Arena", positions, rotations, new[] { "Snake", "Dorito" }, 2);

            Assert.True(XmlEditor.DoesMapAlreadyExists("Arena"));
            Assert.False(XmlEditor.DoesMapAlreadyExists("Bunker0"));
            // Only "Arena" is listed, although "Default" is also saved.
            Assert.Equal(new object[] { "Arena" }, XmlEditor.GetMapNamesFromXML().ToArray());
            // Bunkers are stored per index as Bunker0, Bunker1 and so on, each with Position,
            // Rotation and BunkerType values.
            Assert.Equal(positions[1], XmlEditor.GetTranslation("Arena", "Bunker1", "Position"));
            Assert.Equal(rotations[1], XmlEditor.GetTranslation("Arena", "Bunker1", "Rotation"));
            Assert.Equal(positions[0], XmlEditor.GetTranslation("Arena", "Bunker0", "Position"));
            Assert.Equal("Dorito", XmlEditor.GetType("Arena", "Bunker1", "BunkerType"));
            // Reading a type from an attribute that holds no type gives null.
            Assert.Null(XmlEditor.GetType("Arena", "Bunker1", "Position"));
            Assert.Equal(2, XmlEditor.GetNumberOfElementsInMap("Arena"));
            Assert.Equal(1, XmlEditor.GetNumberOfElementsInMap("Default"));

            XmlEditor.WriteToXml("Arena", positions, rotations, new[] { "Snake", "Dorito" }, 2);   // a second map of that name
            // With two "Arena" maps saved, one delete leaves no "Arena" at all, and "Default"
            // stays.
            XmlEditor.DeleteFromList("Arena");
            Assert.False(XmlEditor.DoesMapAlreadyExists("Arena"));
            Assert.True(XmlEditor.DoesMapAlreadyExists("Default"));
            // A missing map counts 0 elements and reads back zero vectors.
            Assert.Equal(0, XmlEditor.GetNumberOfElementsInMap("Arena"));
            Assert.Equal(Vector3.zero, XmlEditor.GetTranslation("Arena", "Bunker1", "Position"));
        }
        finally { File.Delete(XmlEditor.filepath); }
    }
}
