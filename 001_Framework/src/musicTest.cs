/*
 * On Start, disables the CameraCtl singleton and calls item and audio config lookups on the
 * Controller singleton with fixed literal arguments, discarding their results. It then attaches
 * either a DragIcon or a ClickIcon to its own object, depending on a new ItemConfig's IconCtlMode,
 * and wires empty handlers to it.
 */
using UnityEngine;
using System.IO;
using Framework;
public class musicTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
         CameraCtl cameraCtl = Framework.Single<CameraCtl, Framework.ScriptMGCreator<CameraCtl>>.Ins;
         cameraCtl.enabled=false;

        
        Framework.Single<ItemFactory, Framework.NewCreator<ItemFactory>>.Ins.Create(null, null);
        Framework.Single<ItemFactory, Framework.NewCreator<ItemFactory>>.Ins.SetParent(null, "");
        Framework.Single<Framework.Controller, Framework.NewCreator<Framework.Controller>>.Ins.ItemConfigCtl.GetConfigByDollID("系列ID");
        Framework.Single<Framework.Controller, Framework.NewCreator<Framework.Controller>>.Ins.ItemConfigCtl.GetConfigByID("id");
        Framework.Single<Framework.Controller, Framework.NewCreator<Framework.Controller>>.Ins.ItemConfigCtl.GetListBySort("");

        Framework.Single<Framework.Controller, Framework.NewCreator<Framework.Controller>>.Ins.AudioConfigCtl.GetConfigByID("id");


        ItemConfig iconItem=new ItemConfig();
        // The config is newly constructed, so the branch depends on IconCtlMode's default value;
        // any value other than "DragIcon" gets a ClickIcon.
        if(iconItem.IconCtlMode=="DragIcon"){ 

            DragIcon Drag= this.gameObject.AddComponent<DragIcon>();
            Drag.OnEndFunc=GetDargEnd;
        }
        else{

            ClickIcon Click= this.gameObject.AddComponent<ClickIcon>();
            Click.OnClickFunc=GetClickEnd;
        }
    }
    public void GetDargEnd(Vector3 v3){}
    public void GetClickEnd(){}

    // Update is called once per frame
    void Update()
    {
        
    }
}
