using System;
using UnityEngine;

public class JLMessageReceiver : MonoBehaviour
{

   private JLRemoteDevice d{
      get 
      {
          return JLRemoteDevice.GetInstance ();
      }
   }
   // Use this for initialization
   public void Start ()
   {
		
   }
	
   public void OnConnected ()
   {
      d.isConnected = true;
      d.onConnect.Invoke ();
   }
	
   public void OnError (string error)
   {
      d.onError.Invoke (error);
   }

   public void OnReceive (string str)
   {
      JLMessage msg = JsonUtility.FromJson<JLMessage> (str);
      d.onReceive.Invoke (msg);
     
      if (d.callbacks.ContainsKey (msg.name) && d.callbacks [msg.name] != null) {
         d.callbacks [msg.name].Invoke (msg);
      }
	
   }

   /// 拍照成功回调
   public void OnTakePhotoSuccess ()
   {
      d.onTakePhoto.Invoke ();
   }

   /// 拍照失败回调
   public void OnTakePhotoFail ()
   {
		
   }

   /// 录像开始录像回调 OnVideoStart:filePath
   public void OnRecordStart (string str)
   {
      JLMessage msg = JsonUtility.FromJson<JLMessage> (str);
      string savePath = msg.args [0];
      d.onRecordStart.Invoke (savePath);
   }
	
   /// 录像完成回调 OnVideoDone:filePath:isError:isStop
   public void OnRecordCompletion (string str)
   {
      JLMessage msg = JsonUtility.FromJson<JLMessage> (str);
      string savePath = msg.args [0];
      bool isError = Boolean.Parse (msg.args [1]);
      bool isStop = Boolean.Parse (msg.args [2]);
      d.onRecordCompletion.Invoke (savePath, isError, isStop);
   }
	
   /// 录像失败 OnVideoFail:errorCode:savePath
   public void OnRecordError (string str)
   {
      JLMessage msg = JsonUtility.FromJson<JLMessage> (str);
      int errorCode = int.Parse (msg.args [0]);
      string savePath = msg.args [1];
      d.onRecordError.Invoke (errorCode, savePath);
   }

   /// 连接中断回调
   public void OnConnectionBroken (string str)
   {
      Debug.Log ("OnConnectionBroken");
      d.onConnectionBroken.Invoke ();
   }


}
