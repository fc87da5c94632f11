using System.Collections.Generic;
using UnityEngine;

namespace Tool.TransformUtil
{
static public class TransformUtils
{
		/// <summary>
		/// Entries are never removed, so destroyed transforms stay as keys; a cached component
		/// that was destroyed is looked up again.
		/// </summary>
		static Dictionary<
			Transform, Dictionary<
				string,Dictionary<
					string,Component
					>
				>
			> objMap;

		static public Dictionary<Transform, Dictionary<string, Component>> localMap;

		/// <summary>
		/// 認識されている名前をフルパスで表示する
		/// </summary>
		/// <param name="trans"></param>
		/// <returns></returns>
		static public string GetFullPath(this Transform trans){
			string path=trans.name;
			// Walks up to the root, prefixing each parent's name; a root object yields just its
			// own name.
			for(var parenttrans = trans;parenttrans.parent!=null;parenttrans=parenttrans.parent){
				path = parenttrans.parent.name+"/"+path;
			}
			return path;
		}
		/// <summary>
		/// 子供を見つけたものを返す
		/// </summary>
		/// <param name="_root"></param>
		/// <param name="name"></param>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		static public T GetChild<T>(this Component _root, string name) where T: Component
		{
			var trans = _root.transform;
			
			if (objMap == null)
			{
				objMap = new Dictionary<
					Transform, Dictionary<
						string,Dictionary<
							string,Component
							>
						>
					>();
			}

			// Entries are keyed by root transform, child name and the full type name, so the same
			// child can cache several component types.
			if(objMap.ContainsKey(trans)&&objMap[trans].ContainsKey(name)&&objMap[trans][name].ContainsKey(typeof(T).FullName)&&objMap[trans][name][typeof(T).FullName]!=null){
				//親、名前、ParentがListにすでに存在するのでキャッシュを使う
				return (T)objMap[trans][name][typeof(T).FullName];
			}
            //キャッシュになかったら新規に検索する
			var child = trans.Find(name);
			// Misses are not cached, so a name or component that is absent is searched again on
			// every call.
			if (child == null)
				return null;
			T tmp = child.GetComponent<T>();
			if (tmp == null)
				return null;
			if (!objMap.ContainsKey(trans)){
				objMap.Add(trans,new Dictionary<string, Dictionary<string, Component>>());
			}
			if(!objMap[trans].ContainsKey(name)){
				objMap[trans].Add(name, new Dictionary<string, Component>());
			}
			// A destroyed component cached under the same keys is replaced.
			objMap[trans][name][typeof(T).FullName]=tmp;
			//mapオブジェクトを経由して子供を取得する
			return (T)objMap[trans][name][typeof(T).FullName];
			
		}
        
        static public T GetChild<T>(this Component _root) where T : Component
        {
            var trans = _root.transform;
            
            if (localMap == null)
            {
                localMap = new Dictionary< Transform, Dictionary<string,Component> >();
            }

            // Despite its name this overload looks up the component on the root itself, not on a
            // child.
            if(localMap.ContainsKey(trans)&&localMap[trans].ContainsKey(typeof(T).FullName)&&localMap[trans][typeof(T).FullName]!=null){
                //親、名前、ParentがListにすでに存在するのでキャッシュを使う
                return (T)localMap[trans][typeof(T).FullName];
            }
            //キャッシュになかったら新規に検索する
            T tmp = trans.GetComponent<T>();
            if (tmp == null)
                return null;
            if (!localMap.ContainsKey(trans)){
                localMap.Add(trans,new Dictionary<string, Component>());
            }
            // A destroyed component cached under the same key is replaced.
            localMap[trans][typeof(T).FullName]=tmp;
            //mapオブジェクトを経由して子供を取得する
            return (T)localMap[trans][typeof(T).FullName];
        }
    }
}
