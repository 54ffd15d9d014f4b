/*
 * Wraps a LitJson JsonData value behind a small typed API. The type property reports one of six
 * kinds, str, n, l and b read scalars, the indexers read array elements and object fields, and
 * AddField and SetField build arrays and objects. A reader never throws on a type mismatch: it
 * logs an error and returns an empty string, 0 or false, and the lookups return null. The builders
 * change only arrays or objects and otherwise log and do nothing. The string constructor parses
 * text and falls back to a plain string value when the text is not valid JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class JSONObject {
    /// <summary>
    /// The single backing value that every member reads or changes. Most members check it for null
    /// because the string constructor can leave it unset when both of its attempts fail.
    /// </summary>
    private JsonData jsonData;
    /// <summary>
    /// A null backing value reports NULL, the same as a value whose JsonType is None.
    /// </summary>
    public Type type {
        get {
            if (jsonData == null)
                return Type.NULL;
            else {
                return LitJsonType2JsonObjectType(jsonData.GetJsonType());
            }
        }
    }

    /// <summary>
    /// True for any present value that is not NULL, including an empty string, 0 and false.
    /// </summary>
    public static bool IsValid(JSONObject json) {
        return json != null && json.type != Type.NULL;
    }

    public static bool IsObject(JSONObject json) {
        return json != null && json.type == Type.OBJECT;
    }

    /// <summary>
    /// Logs and returns "" for non-strings, so an empty result does not prove the value was a
    /// string.
    /// </summary>
    public string str {
        get {
            if (jsonData != null && jsonData.IsString)
                return (string)this.jsonData;
            else
                Debug.LogError("ERROR! IT'S NOT A STRING TYPE JSON:" + this.type.ToString());
            return "";
        }
    }
    /// <summary>
    /// Method form of str, with the same checks and fallback.
    /// </summary>
    public string Str() {
        if (jsonData != null && jsonData.IsString)
            return (string)this.jsonData;
        else
            Debug.LogError("ERROR! IT'S NOT A STRING TYPE JSON:" + this.type.ToString());
        return "";
    }
    /// <summary>
    /// Int, long and double are all widened to double. For example, an int 3 returns 3.0, and a
    /// long larger than 2^53 can lose precision.
    /// </summary>
    public double n {
        get {
            if (jsonData != null && (jsonData.IsDouble || jsonData.IsInt || jsonData.IsLong)) {
                if (jsonData.IsDouble) {
                    return (double)jsonData;
                }
                else if (jsonData.IsInt) {
                    return (int)jsonData;
                }
                else {
                    return (long)jsonData;
                }
            }
            else
                Debug.LogError("ERROR! IT'S NOT A DOUBLE TYPE JSON:" + this.type.ToString());
            return 0;
        }
    }

    public double N() {
        if (jsonData != null && (jsonData.IsDouble || jsonData.IsInt || jsonData.IsLong)) {
            if (jsonData.IsDouble) {
                return (double)jsonData;
            }
            else if (jsonData.IsInt) {
                return (int)jsonData;
            }
            else {
                return (long)jsonData;
            }
        }
        else
            Debug.LogError("ERROR! IT'S NOT A DOUBLE TYPE JSON:" + this.type.ToString());
        return 0;
    }
    /// <summary>
    /// Accepts only integer kinds. A double such as 2.5, or even 2.0, logs an error and returns 0
    /// instead of being truncated.
    /// </summary>
    public long l {
        get {
            if (jsonData != null && (jsonData.IsLong || jsonData.IsInt)) {
                if (jsonData.IsInt) {
                    return (int)jsonData;
                }
                else {
                    return (long)jsonData;
                }
            }
            else
                Debug.LogError("ERROR! IT'S NOT A LONG TYPE JSON:" + this.type.ToString());
            return 0;
        }
    }

    public long L() {
        if (jsonData != null && (jsonData.IsLong || jsonData.IsInt)) {
            if (jsonData.IsInt) {
                return (int)jsonData;
            }
            else {
                return (long)jsonData;
            }
        }
        else
            Debug.LogError("ERROR! IT'S NOT A LONG TYPE JSON:" + this.type.ToString());
        return 0;
    }

    /// <summary>
    /// Reads only real JSON booleans; the number 1 or the string "true" logs an error and yields
    /// false.
    /// </summary>
    public bool b {
        get {
            if (jsonData != null && jsonData.IsBoolean)
                return (bool)jsonData;
            else
                Debug.LogError("ERROR! IT'S NOT A BOOL TYPE JSON:" + this.type.ToString());
            return false;
        }
    }

    public bool B() {
        if (jsonData != null && jsonData.IsBoolean)
            return (bool)jsonData;
        else
            Debug.LogError("ERROR! IT'S NOT A BOOL TYPE JSON:" + this.type.ToString());
        return false;
    }
    /// <summary>
    /// Delegates to GetLists on the backing value; the int indexer reads its elements through this.
    /// </summary>
    public JsonBetterList<JSONObject> list {
        get {
            return this.jsonData.GetLists();
        }
    }

    public JsonBetterList<string> keys {
        get {
            return jsonData.GetKeys();
        }
    }

    #region JSON TYPE CONVERT
    /// <summary>
    /// Folds the three LitJson number kinds into NUMBER; any kind not listed stays NULL.
    /// </summary>
    private Type LitJsonType2JsonObjectType(JsonType type) {
        Type ret = Type.NULL;
        switch (type) {
            case JsonType.None:
                ret = Type.NULL;
                break;
            case JsonType.Array:
                ret = Type.ARRAY;
                break;
            case JsonType.Boolean:
                ret = Type.BOOL;
                break;
            case JsonType.Int:
            case JsonType.Long:
            case JsonType.Double:
                ret = Type.NUMBER;
                break;
            case JsonType.Object:
                ret = Type.OBJECT;
                break;
            case JsonType.String:
                ret = Type.STRING;
                break;
        }
        return ret;
    }
    #endregion

    /// <summary>
    /// Creates an empty value of the requested kind, with NUMBER set up as a LitJson double kind.
    /// </summary>
    public JSONObject(Type t) {
        JsonType jsonType = JsonType.None;
        switch (t) {
            case Type.NULL:
                jsonType = JsonType.None;
                break;
            case Type.STRING:
                jsonType = JsonType.String;
                break;
            case Type.NUMBER:
                jsonType = JsonType.Double;
                break;
            case Type.OBJECT:
                jsonType = JsonType.Object;
                break;
            case Type.ARRAY:
                jsonType = JsonType.Array;
                break;
            case Type.BOOL:
                jsonType = JsonType.Boolean;
                break;
        }
        jsonData = new JsonData();
        this.jsonData.SetJsonType(jsonType);
    }

    public JSONObject(bool b) {
        this.jsonData = new JsonData(b);
    }

    public JSONObject(double f) {
        this.jsonData = new JsonData(f);
    }
	
	public JSONObject(int i) {
        this.jsonData = new JsonData(i);
    }
	
	public JSONObject(long i) {
        this.jsonData = new JsonData(i);
    }

    /// <summary>
    /// Every value is stored as a string, so an entry a=1 keeps 1 as text, not as a number.
    /// </summary>
    public JSONObject(Dictionary<string, string> dic) {
        this.jsonData = new JsonData();
        this.jsonData.SetJsonType(JsonType.Object);
        foreach (KeyValuePair<string, string> pair in dic) {
            this.jsonData[pair.Key] = pair.Value;
        }
    }
    /// <summary>
    /// Leaves the kind as None, which type reports as NULL.
    /// </summary>
    public JSONObject() {
        jsonData = new JsonData();
    }

    #region string CONVERT TO JSON API
    /// <summary>
    /// Null gives a NULL value, and blank text such as "  " is kept as that string. Other text is
    /// parsed, so {"a":1} becomes an object. Text that fails to parse, such as hello, is stored as
    /// the string hello.
    /// </summary>
    public JSONObject(string str) {
        if (str == null) {
            jsonData = new JsonData();
            return;
        }
        else if (str.Trim() == "") {
            jsonData = new JsonData(str);
            return;
        }
        try {
            jsonData = JsonMapper.ToObject(str);
        }
        catch {
            try {
                jsonData = new JsonData(str);
            }
            catch {
                // If storing the raw text also fails, jsonData stays unset and type reports NULL.
                Debug.LogError("JSON FORMAT ERROR!");
            }
        }
    }
    /// <summary>
    /// Unlike the string constructor, this never parses, so "12" stays text; a null argument gives
    /// a NULL value.
    /// </summary>
    public static JSONObject StringJson(string str) {
        if (str == null) {
            return new JSONObject();
        }
        else {
            JSONObject json = new JSONObject(Type.STRING);
            // Uses LitJson's implicit conversion from string, replacing the empty string value
            // made just above.
            json.jsonData = str;
            return json;
        }
    }

    /// <summary>
    /// Keeps the given reference, so changes made through either wrapper are shared; null becomes a
    /// NULL value.
    /// </summary>
    public JSONObject(JsonData data) {
        if (data == null) {
            jsonData = new JsonData();
            return;
        }
        jsonData = data;
    }
    #endregion
   

    /// <summary>
    /// Returns null unless index is below Count; otherwise reads the element through list.
    /// </summary>
    public JSONObject this[int index] {
        get {
            if (jsonData != null && jsonData.Count > index)
                return list[index];
            else
                return null;
        }
    }

    public JSONObject GetIndex(int index) {
        return this[index];
    }

    /// <summary>
    /// Any exception thrown by the lookup becomes null, so a missing field and a failed lookup look
    /// the same to callers.
    /// </summary>
    public JSONObject this[string index] {
        get {
            try {
                return jsonData.GetDictionary()[index];
            }
            catch {
                return null;
            }
        }
    }

    public Dictionary<string, JSONObject> ToDictionary() {
        return this.jsonData.ToDirectory();
    }

    public override string ToString() {
        return print();
    }

    /// <summary>
    /// A missing backing value prints as an empty string, not as the text null.
    /// </summary>
    public string print() {
        if (jsonData != null)
            return jsonData.ToJson();
        else
            return "";
    }

    public void AddField(bool val) {
        Add(new JSONObject(val));
    }

    public void AddField(double val) {
        Add(new JSONObject(val));
    }

    public void AddField(int val) {
        Add(new JSONObject(val));
    }

    public void AddField(string val) {
        // Stored as text, so "12" or "true" stay strings rather than being parsed.
        Add(StringJson(val));
    }

    public void AddField(JSONObject val) {
        Add(val);
    }

    /// <summary>
    /// Only ARRAY values accept elements; a null argument or a non-array target logs an error and
    /// changes nothing.
    /// </summary>
    public void Add(JSONObject obj) {
        if (obj != null) {
            if (this.type == Type.ARRAY) {
                this.jsonData.Add(obj.jsonData);
                this.jsonData.ResetList();
            }
            else
                Debug.LogError("tried to add an object to a non-array JSONObject.");
        }
        else
            Debug.LogError("ERROR! OBJ IS NULL,DO NOT TRY TO ADD A NULL VALUE.");
    }

    public void AddField(string name, bool val) {
        AddField(name, new JSONObject(val));
    }

    public void AddField(string name, double val) {
        AddField(name, new JSONObject(val));
    }

    public void AddField(string name, int val) {
        AddField(name, new JSONObject(val));
    }

    public void AddField(string name, string val) {
        AddField(name, StringJson(val));
    }


    /// <summary>
    /// Assigns by key, so an existing name is overwritten rather than duplicated; a non-object
    /// target only logs a warning.
    /// </summary>
    public void AddField(string name, JSONObject obj) {
        if (obj != null) {
            if (this.type == Type.OBJECT) {
                this.jsonData[name] = obj.jsonData;
                this.jsonData.ResetKeys();
                this.jsonData.ResetList();
            }
            else
                Debug.LogWarning("tried to add a field to a non-object JSONObject.");
        }
        else
            Debug.LogError("ERROR! OBJ IS NULL,DO NOT TRY TO ADD A NULL VALUE.");
    }


    /// <summary>
    /// Replaces an existing slot by position and does not append, so index must already be inside
    /// the array.
    /// </summary>
    public void SetField(int index, JSONObject obj) {
        if (obj != null) {
            if (this.type == Type.ARRAY) {
                this.jsonData[index] = obj.jsonData;
                this.jsonData.ResetKeys();
                this.jsonData.ResetList();
            }
            else
                Debug.LogWarning("tried to add a field to a non-ARRAY JSONObject.");
        }
        else
            Debug.LogError("ERROR! OBJ IS NULL,DO NOT TRY TO ADD A NULL VALUE.");
    }

    /// <summary>
    /// Behaves exactly like AddField by name, so it also creates a field that is not yet there.
    /// </summary>
    public void SetField(string name, JSONObject obj) {
        AddField(name, obj);
    }


    public JSONObject GetField(string name) {
        return this[name];
    }

    /// <summary>
    /// Checks the type and the name first, so a non-object or a null name returns false before
    /// ContainsKey is reached.
    /// </summary>
    public bool HasField(string name) {
        return this.type == Type.OBJECT && name != null && this.jsonData != null && this.jsonData.ContainsKey(name);
    }

    /// <summary>
    /// Empties the backing value in place, so any other JSONObject wrapping the same data sees it
    /// emptied too.
    /// </summary>
    public void Clear() {
        jsonData.Clear();
    }

    public JSONObject Copy() {
        if (jsonData == null) {
            return null;
        }
        else {
            // Objects and arrays are rebuilt from their JSON text, so changes through the copy do
            // not show in the original; a scalar cannot be changed through this class and is shared.
            return new JSONObject(this.jsonData.IsObject || this.jsonData.IsArray ? JsonMapper.ToObject(this.jsonData.ToJson()) : this.jsonData);
        }
    }
    #region JSON TYPE

    /// <summary>
    /// NUMBER covers int, long and double alike; read it with n for any number, or with l for
    /// integers only.
    /// </summary>
    public enum Type {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL,
    }
    #endregion
}
