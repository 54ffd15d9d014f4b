/*
 * Demonstrates two ways of writing and reading JSON files under the project's data folder,
 * reporting results in a UI Text found by name. CreateStringJson builds a tree of JSONObject nodes
 * with scalar fields, an array and a string dictionary, and writes it to example.json.
 * LoadFromJson reads that file back and formats each field into the text. CreateJsonByClass
 * serialises a json_class instance with JsonUtility into class.json, and LoadJsonFromClass
 * deserialises it. Each load method needs its create counterpart to have run first, and shows a
 * prompt when the file is absent.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;

public class CreateJson : MonoBehaviour
{
    public Text m_text;

    //path of json file
    private string json_path = "";

    //path of class json file
    private string class_json_path = "";
    void Awake()
    {
        json_path = Application.dataPath + "/3rd/LitJson/Example/CreateJson/example.json";
        class_json_path = Application.dataPath + "/3rd/LitJson/Example/CreateJson/class.json";

        // Awake requires an object named lb_text that carries a Text component somewhere in the
        // scene.
        m_text = GameObject.Find("lb_text").GetComponent<Text>();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// The class is serializable and its fields are public, so JsonUtility can write and read them;
    /// CreateJsonByClass produces {"str":"str","int_num":2222,"m_list":[1,2,3,4]}.
    /// </summary>
    [System.Serializable]
    public class json_class
    {
        public string str;
        public int int_num;
        public List<int> m_list;
    }

    //create the json string by the api JSONObject, and save it in the file
    public void CreateStringJson()
    {
        //if the json file exists, delete it first
        if (System.IO.File.Exists(json_path))
        {
            System.IO.File.Delete(json_path);
        }

        JSONObject jsonData = new JSONObject(JSONObject.Type.OBJECT);


        jsonData.AddField("string", "This is string");
        jsonData.AddField("int", 2222);
        jsonData.AddField("bool", true);
        jsonData.AddField("float", 3.14);
        jsonData.AddField("double", 3.14);

        JSONObject listData = new JSONObject(JSONObject.Type.ARRAY);
        JSONObject listItem1 = new JSONObject("this is list");
        JSONObject listItem2 = new JSONObject("Monday");
        JSONObject listItem3 = new JSONObject("Tursday");
        JSONObject listItem4 = new JSONObject("Wensday");
        listData.Add(listItem1);
        listData.Add(listItem2);
        listData.Add(listItem3);
        listData.Add(listItem4);
        jsonData.AddField("list", listData);

        Dictionary<string, string> t_dic = new Dictionary<string, string>();//create a dic
        t_dic.Add("monday", "one");
        t_dic.Add("Tursday", "two");
        t_dic.Add("Wensday", "three");

        JSONObject dictData = new JSONObject(t_dic);//create json use dictionary
        // The dictionary is stored as one nested field named dict, which LoadFromJson reads back
        // through ToDictionary.
        jsonData.AddField("dict", dictData);

        SaveFile(json_path, jsonData.ToString());//save the json
    }

    //load the json file from file and parses to obj
    public void LoadFromJson()
    {
        string show_text = "";

        if (!System.IO.File.Exists(json_path))
        {
            m_text.text = "Please create json first";
            return;
        }

        JSONObject t_json = new JSONObject(LoadFile(json_path));

        //parse the json string
        if (t_json.HasField("string"))
        {
            show_text = show_text + "Show The base Type : \n";
            show_text = show_text + "string is: " + t_json["string"].str + ";\t";
        }

        // These four fields are read without HasField checks, so the file must hold the int, bool,
        // float and double keys that CreateStringJson writes.
        show_text = show_text + "int value is :" + (t_json["int"].l) + ";\t";
        show_text = show_text + "bool value is : " + (t_json["bool"].b) + ";\t";
        show_text = show_text + "float value is : " + (t_json["float"].n) + ";\t";
        show_text = show_text + "double value is : " + (t_json["double"].n) + ";\n\n";

        if (t_json.HasField("list"))
        {
            show_text = show_text + " show the list : \n the list count is ";

            JSONObject t_list = t_json["list"];
            show_text = show_text + t_list.list.Count;
            // Each element is reached by its position and shown through its str value.
            for (int index = 0; index < t_list.list.Count; ++index)
            {
                show_text = show_text + "List[" + index + "] is " + t_list[index].str + "\t";
            }
        }

        show_text = show_text + "\n\n";
        if (t_json.HasField("dict"))
        {
            Dictionary<string, JSONObject> t_dic = t_json["dict"].ToDictionary();
            show_text = show_text + " show the dict : \n";
            foreach (KeyValuePair<string, JSONObject> keyname in t_dic)
            {
                show_text = show_text + keyname.Key + " is :" + keyname.Value.str + "\n";
            }
        }

        m_text.text = show_text;
    }

    //create the json by the api of JsonUtility, and save it in the file
    public void CreateJsonByClass()
    {
        json_class t_class = new json_class()
        {
            str = "str",
            int_num = 2222,
        };

        t_class.m_list = new List<int>();
        t_class.m_list.Add(1);
        t_class.m_list.Add(2);
        t_class.m_list.Add(3);
        t_class.m_list.Add(4);

        string t_json = JsonUtility.ToJson(t_class);
        m_text.text = t_json;

        SaveFile(class_json_path, t_json);
    }

    public void LoadJsonFromClass()
    {
        if (!System.IO.File.Exists(class_json_path))
        {
            m_text.text = "Please create Class json first";
            return;
        }

        json_class t_class = JsonUtility.FromJson<json_class>(LoadFile(class_json_path));
        m_text.text = "class  is " + t_class.ToString();
    }

    /// <summary>
    /// With append set to false an existing file is replaced, and WriteLine adds a trailing newline
    /// after the content; the method returns 0 in every case.
    /// </summary>
    public int SaveFile(string file_name, string content)
    {
        StreamWriter sw = new StreamWriter(file_name, false);
        sw.WriteLine(content);
        sw.Close();
        return 0;
    }

    public static void DeleteFile(string file_name)
    {
        if (File.Exists(file_name))
        {
            File.Delete(file_name);
        }
    }

    /// <summary>
    /// Reads the whole file as text; StreamReader throws on a missing file, and the callers in this
    /// class check File.Exists first.
    /// </summary>
    public static string LoadFile(string file_name)
    {
        StreamReader sr = new StreamReader(file_name);
        string t_str = sr.ReadToEnd();
        sr.Close();

        return t_str;
    }
}
