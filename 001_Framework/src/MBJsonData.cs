/*
 * Data classes for a scene description: the environment, a platform, the placed objects and the
 * music settings. Every value is a string, and lists start empty rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

public class MBJsonData
{
    public string Env = "";
    public ObjectItem Platform;
    public List<ObjectItem> Objects = new List<ObjectItem>();
    public Music Music;
}
public class ObjectItem
{
    public string ID = "";
    public string Position = "";
    public string Rotation = "";
    public string Scale = "";
    public string Color = "";
}

public class Music
{
    public string Sort = "";
    public string BGM = "";
    public List<MixAudioItem> MixAudios = new List<MixAudioItem>();
    public string Record = "";
}

public class MixAudioItem
{
    public string ID = "";
    public string Volumn = "";
}
