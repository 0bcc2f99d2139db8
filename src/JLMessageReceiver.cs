/*
 * Turns calls from native code into events on the JLRemoteDevice singleton. Each handler fetches
 * the device afresh through the device property. Handlers that receive a JSON string parse it into
 * a JLMessage and read fixed positions in args.
 */
using System;
using UnityEngine;

public class JLMessageReceiver : MonoBehaviour
{

   private JLRemoteDevice device{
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
      device.isConnected = true;
      device.onConnect.Invoke ();
   }
	
   public void OnError (string error)
   {
      device.onError.Invoke (error);
   }

   public void OnReceive (string str)
   {
      JLMessage msg = JsonUtility.FromJson<JLMessage> (str);
      device.onReceive.Invoke (msg);
     
      // onReceive fires for every message first. A callback registered under the message name then
      // also runs, but only if the key exists and its value is non-null.
      if (device.callbacks.ContainsKey (msg.name) && device.callbacks [msg.name] != null) {
         device.callbacks [msg.name].Invoke (msg);
      }
	
   }

   /// 拍照成功回调
   public void OnTakePhotoSuccess ()
   {
      device.onTakePhoto.Invoke ();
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
      device.onRecordStart.Invoke (savePath);
   }
	
   /// 录像完成回调 OnVideoDone:filePath:isError:isStop
   public void OnRecordCompletion (string str)
   {
      JLMessage msg = JsonUtility.FromJson<JLMessage> (str);
      string savePath = msg.args [0];
      // Boolean.Parse accepts only true or false, ignoring case and surrounding spaces, and throws
      // on anything else. args needs at least three entries.
      bool isError = Boolean.Parse (msg.args [1]);
      bool isStop = Boolean.Parse (msg.args [2]);
      device.onRecordCompletion.Invoke (savePath, isError, isStop);
   }
	
   /// 录像失败 OnVideoFail:errorCode:savePath
   public void OnRecordError (string str)
   {
      JLMessage msg = JsonUtility.FromJson<JLMessage> (str);
      // int.Parse throws on a non-numeric first argument, and args needs at least two entries.
      int errorCode = int.Parse (msg.args [0]);
      string savePath = msg.args [1];
      device.onRecordError.Invoke (errorCode, savePath);
   }

   /// 连接中断回调
   public void OnConnectionBroken (string str)
   {
      Debug.Log ("OnConnectionBroken");
      device.onConnectionBroken.Invoke ();
   }


}
