/*
 * Persists fixed-size structs and byte arrays to per-slot files and reads them back. On write it
 * adds a hash computed by CryptUtil._calcMD5, and on read it checks the file's end against that
 * hash. Instances live in two static registries: one keyed by slot for save files, and one keyed
 * by filename template and then slot for the room and tume packs under streamingAssetsPath.
 * Callers get an instance from GetSlot, GetLoadRoomSlot or GetLoadTumeSlot, then call Read,
 * ReadIgnoreCheck, Write or Delete on it.
 */
using System;
using System.IO;
using EVNEVAN.Utils;
using EVNEVAN.Utils.ByteExtends;
using UnityEngine;

namespace EVNEVAN.AutuSave
{
	/// <summary>
	/// セーブに対応した、クラス
	/// セーブにはシステムプラットフォームによっては権限を取得して使用する
	/// </summary>
	public class Swtich_SaveData
	{
		/// <summary>
		/// イベント：プラットフォームの異常を通知
		/// </summary>
		public static event_Result event_result;
		/// <summary>
		/// Handlers receive the instance's slot and the ResultType of each read or write, raised
		/// from ReadBytes and Write(byte[]).
		/// </summary>
		public delegate void event_Result(int slot, ResultType stats);

		/// <summary>
		/// ストレージ容量不足のフラグ
		/// </summary>
		public static bool isFullMemory = false;

		/// <summary>
		/// 読込時のチェックサム結果
		/// </summary>
		public bool readCheckFlag;

		public string fileName = string.Empty;

		/// <summary>
		/// セーブスロットリストの保存
		/// </summary>
		private static System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<int , Swtich_SaveData>> saveSlotsGroup = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<int, Swtich_SaveData>>();
		/// <summary>
		/// Registry used by the public constructor; a newer instance for a slot replaces the older
		/// one, so GetSlot returns the latest.
		/// </summary>
		private static System.Collections.Generic.Dictionary<int , Swtich_SaveData> saveSlots = new System.Collections.Generic.Dictionary<int, Swtich_SaveData>();

		private int slot = -1;
		/// <summary>
		/// コンストラクタ
		/// </summary>
		private Swtich_SaveData(int slot, string filenameTemplete)
		{
			// Trim runs before the check, so a template made only of spaces is rejected as well.
			if (string.IsNullOrEmpty(filenameTemplete.Trim()))
			{
				throw new Exception("Error, filenameTemplete is nothing.");
			}
			if (!saveSlotsGroup.ContainsKey(filenameTemplete))
			{
				saveSlotsGroup.Add(filenameTemplete, new System.Collections.Generic.Dictionary<int, Swtich_SaveData>());
			}
			this.slot = slot;
			//アプリケーションの書き込み已許諾フォルダーを元にしてファイル名を定義する
			fileName = string.Format(filenameTemplete , slot);
			// Registering under the template replaces any earlier instance for this slot, so the
			// pack GetSlot returns the newest one.
			if (saveSlotsGroup[filenameTemplete].ContainsKey(slot))
			{
				saveSlotsGroup[filenameTemplete][slot] = this;
			}
			else
			{
				saveSlotsGroup[filenameTemplete].Add(slot, this);
			}
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Swtich_SaveData (int slot)
		{
			this.slot=slot;
			//アプリケーションの書き込み已許諾フォルダーを元にしてファイル名を定義する
			fileName=Application.persistentDataPath+"/Slot_"+slot+".dat";
			// In the Windows editor, files go under Application.dataPath instead of
			// persistentDataPath.
			if(Application.platform==RuntimePlatform.WindowsEditor){
				fileName=Application.dataPath+"/Slot_"+slot+".dat";
			}
			if(saveSlots.ContainsKey(slot)){
				saveSlots[slot]=this;
			}else{
				saveSlots.Add(slot, this);

			}
		}
		/// <summary>
		/// セーブスロットオブジェクトを取る
		/// newFlagを立てておくと、自動で新しくオブジェクトが作られ、引数のスロットに格納される
		/// </summary>
		public static Swtich_SaveData GetSlot(int slot, bool newFlag=false){
			// An existing slot is returned whatever newFlag is; newFlag only decides between
			// creating and throwing when the slot is absent.
			if(saveSlots.ContainsKey(slot)){
				return saveSlots[slot];
			}else{

				if(newFlag){
					return new Swtich_SaveData(slot);
				}else{
					throw new Exception("There is nothing registered in list of Swtich_SaveData.");
				}
			}
		}
		/// <summary>
		/// セーブスロットオブジェクトを取る
		/// newFlagを立てておくと、自動で新しくオブジェクトが作られ、引数のスロットに格納される
		/// </summary>
		private static Swtich_SaveData GetSlot(string filenameTemplete, string slot, bool newFlag=false){
			Debug.Log(filenameTemplete);
			// int.Parse throws on text that is not an integer, before any registry entry is added.
			int intslot = int.Parse(slot);
			if (!saveSlotsGroup.ContainsKey(filenameTemplete))
			{
				saveSlotsGroup.Add(filenameTemplete, new System.Collections.Generic.Dictionary<int, Swtich_SaveData>());
			}
			if (saveSlotsGroup[filenameTemplete].ContainsKey(intslot))
			{
				return saveSlotsGroup[filenameTemplete][intslot];
			}
			else
			{

				if (newFlag)
				{
					return new Swtich_SaveData(intslot, filenameTemplete);
				}
				else
				{
					throw new Exception("There is nothing registered in list of Swtich_SaveData.");
				}
			}
		}
		/// <summary>
		/// room-Packの読込
		/// セーブスロットオブジェクトを取る
		/// newFlagを立てておくと、自動で新しくオブジェクトが作られ、引数のスロットに格納される
		/// </summary>
		public static Swtich_SaveData GetLoadRoomSlot(string slot, bool newFlag = false)
		{
			// The doubled braces leave {0:D3} in the template, so slot "7" becomes
			// .../data/room/007.dat.
			return GetSlot($"{Application.streamingAssetsPath}/Contents/data/room/{{0:D3}}.dat", slot, newFlag);
		}
		public static bool CheckLoadRoomSlot(string slot)
		{
			string templete = $"{Application.streamingAssetsPath}/Contents/data/room/{{0:D3}}.dat";
			// The pack is read only to compare its trailing hash; the bytes are discarded, and a
			// missing file gives false.
			var fileName = string.Format(templete, int.Parse(slot));
			Debug.Log(fileName);
			// packCheckSumOK is one shared static field, so concurrent checks overwrite each other's
			// result.
			readBytesWindow(fileName, ref packCheckSumOK);
			return packCheckSumOK;
		}
		
		/// <summary>
		/// tume-Packの読込
		/// セーブスロットオブジェクトを取る
		/// newFlagを立てておくと、自動で新しくオブジェクトが作られ、引数のスロットに格納される
		/// </summary>
		public static Swtich_SaveData GetLoadTumeSlot(string slot, bool newFlag = false)
		{
			return GetSlot($"{Application.streamingAssetsPath}/Contents/data/tume/{{0:D3}}.dat", slot, newFlag);
		}
		public static bool CheckLoadTumeSlot(string slot)
		{
			string templete = $"{Application.streamingAssetsPath}/Contents/data/tume/{{0:D3}}.dat";
			var fileName = string.Format(templete, int.Parse(slot));
			Debug.Log(fileName);
			readBytesWindow(fileName, ref packCheckSumOK);
			return packCheckSumOK;
		}
		public bool CheckSavedataSpaceEnough()
		{
			return false;
		}

		private static bool packCheckSumOK=false;
		
		/// <summary>
		/// ユーザー回りのチェックを行う
		/// </summary>
		private void CheckUser(){}

        /// <summary>
        /// readBytes and writeBytes are the only routes from ReadBytes and Write(byte[]) to the
        /// file implementations below.
        /// </summary>
        private ResultType readBytes(ref byte[] data)
		{
			return readBytesWindow(ref data);
		}
		private ResultType writeBytes(byte[] data)
		{
			return writeBytesWindow(data);
		}
		
        private ResultType readBytesWindow(ref byte[] data)
        {
            // A missing file leaves data unchanged and clears readCheckFlag.
            if(!File.Exists(fileName)){
				readCheckFlag=false;
				return ResultType.Error_PathNotFound;
			}
            data = File.ReadAllBytes(fileName);
			
			// The hash is computed over the whole array as read, and ByteUtil._equalsEnd compares
			// it with the array's end.
			if (!ByteUtil._equalsEnd(data, CryptUtil._calcMD5( data )))
			{
				readCheckFlag = false;
                return ResultType.Error_CheckSum_of_SavedData;
			}
			readCheckFlag = true;
			return ResultType.Success;
        }
        private ResultType writeBytesWindow(byte[] data)
        {
			// The old file is deleted first, so an exception from WriteAllBytes leaves no file at
			// this path.
			if(File.Exists(fileName)){
				File.Delete(fileName);
			}

			//推奨メソッドシャドーイングエラー＝byte[]が読み込み専用なので変えないでください
			data._copyEnd(CryptUtil._calcMD5( data ));
			File.WriteAllBytes(fileName,data);
            
			// Success is returned whenever nothing throws; I/O exceptions propagate rather than
			// becoming Error_ codes.
			return ResultType.Success;
        }

		/// <summary>
		/// Unlike the instance reader, this returns the bytes even on a hash mismatch and reports
		/// the match only through checkSumOK; a missing file returns null.
		/// </summary>
		public static byte[] readBytesWindow (string filepath,ref bool checkSumOK)
		{
			if(!File.Exists(filepath)){
				checkSumOK=false;
				return null;
			}
			byte[] data = File.ReadAllBytes(filepath);
			bool checkSum = ByteUtil._equalsEnd(data, CryptUtil._calcMD5( data ));
			checkSumOK=checkSum;
			return data;
		}
		public static void writeBytesWindow (string filepath,byte[] data,bool isAddCheckSum = false)
		{
			if(File.Exists(filepath)){
				File.Delete(filepath);
			}
			
			if (isAddCheckSum)
			{
				// With isAddCheckSum, data first passes through ByteUtil._setSize with 16;
				// _copyEnd with the hash runs in both cases.
				data = ByteUtil._setSize(data , 16);
			}
			//推奨メソッドシャドーイングエラー＝byte[]が読み込み専用なので変えないでください
			data._copyEnd( CryptUtil._calcMD5( data ) );
			File.WriteAllBytes( filepath,data );
		}

		/// <summary>
		/// 読込：チェックサム付き
		/// </summary>
		public T Read<T>() where T : struct
		{
			//バイト配列を読込
			var data = ReadBytes(true);
			// ReadBytes returns null for any rejected result, so a missing or rejected file yields
			// a default-initialized T.
			if (data != null)
			{
				return data._toStruct<T>();
			}
			return new T();
		}

		/// <summary>
		/// 読込：チェックサムを無視
		/// </summary>
		public T ReadIgnoreCheck<T>() where T : struct
		{
			//バイト配列を読込
			var data = ReadBytes(false);
			// Same as Read<T>, except that a hash mismatch still returns the stored bytes.
			if (data != null)
			{
				return data._toStruct<T>();
			}
			return new T();
		}
		public byte[] ReadBytes (bool ischeck)
		{
			//ユーザーの許可をチェック
			CheckUser();

			byte[] data = null;

			var resultCode = readBytes(ref data);
			// The handler sees every result, including those after which this method returns null.
			if (event_result != null)
			{
				event_result.Invoke(slot , resultCode);
			}

			//成功
			if (resultCode == ResultType.Success || (!ischeck && resultCode == ResultType.Error_CheckSum_of_SavedData))
			{
				// With ischeck false, a hash mismatch still returns the bytes; Error_PathNotFound
				// always ends in null.
				return data;
			}

			return null;
		}

		/// <summary>
		/// 書込：サイズを調整して、チェックサムを付与する
		/// </summary>
		public void Write<T>(T str) where T:struct
		{
			// The struct is turned into bytes by _toBytes and sized by ByteUtil._setSize with 16
			// before Write(byte[]) adds the hash.
			Write(ByteUtil._setSize(str._toBytes(), 16));
		}
		
		/// <summary>
		/// 書込：チェックサムを付与する
		/// </summary>
		public void Write(byte[] barr){
				//ユーザーの許可をチェック
			CheckUser();

			var resultCode = writeBytes(barr);
			if(event_result!=null ){
				event_result(slot, resultCode);
			}
		}

		/**
		 *	Delete
		 *	ファイルを削除する
		 */
		public void Delete (){
            
            // Only the file is removed; the instance stays registered and can write to the same
            // path again.
            if(File.Exists(fileName)){
                File.Delete(fileName);
            }

		}
		/// <summary>
		/// Checks existence only, not the hash; ReadBytes(true) performs the hash check.
		/// </summary>
		public bool isExists(){
			return File.Exists(fileName);
		}

		/// <summary>
		/// セーブ結果指標
		/// </summary>
		public enum ResultType : int
		{
			/** 保存、読込成功  */
			Success = 0,
			/** 保存領域が足りない  */
			Error_No_Space = 1,
			/** ユーザーデータが不正  */
			Error_UserID_Invalid = 2,
			/** デバイスのマウントに不具合  */
			Error_Mount_Fail = 3,
			/** ファイルの生成が重複している  */
			Error_CreateFile_AlreadyExists = 4,
			/** ファイルのオープンに不具合  */
			Error_OpenFile_Fail = 5,
			/** ファイルの書込に不具合  */
			Error_WriteFile_Fail = 6,
			/** パスが無効  */
			Error_PathNotFound = 7,
			/** ファイルの読み込みに不具合  */
			Error_Read_Fail = 8,
			/** チェックサムの読み込みに不具合  */
			Error_CheckSum_of_SavedData = 9,
		}

	}
}
