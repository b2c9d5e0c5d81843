/*
 * Runs an interactive node graph in response to events. Check passes an action name and a model id
 * to CheckEvent, which finds the component in the GraphicsDataParser data; BeginLoopCheck then
 * matches a right-side node, and RunAction sends each of that node's lines to ChonseAction.
 * ChonseAction resolves the line's end node and does one of three things: runs a built-in action
 * such as show, hide, a tween or media, plays an animation on the scene object, or starts a
 * controller component. It returns a duration, and follow-on lines are scheduled through
 * TimerController after it. Arithmetic and comparison controllers share a float variable table
 * that InitGlobalData fills, and InitGlobalData also hands the graph file to
 * GraphicsDataParser.StartParser.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;
using RenderHeads.Media.AVProVideo;
using System.IO;
using UnityEngine.UI;
using CommonComponent;
using LitJson;

namespace CommonComponent
{
	/// <summary>
	/// Reached through the lazily created Instance singleton. The constructor fills the name
	/// tables, which hold the display strings that node and component names in the data are
	/// compared against.
	/// </summary>
	public class ActionController
	{
		/// <summary>
		/// Event and action keys. The first five are interaction events kept in m_ActionMap. The
		/// rest are built-in actions kept in m_SpecActionMap, which RunUserDefineAction matches
		/// against node names.
		/// </summary>
		public enum ActionMap
		{
			onClickUp, 
			onClickDown,
			onTriger,
			onEnd,
			onScan,
			onShow,
			onHide,
			onMove,
			onRotate,
			onScale,
			onPlay,
			onPause,
			onStop,
		}
		/// <summary>
		/// Resolves a uuid to a scene object. It is static and is never assigned in this class.
		/// Every call site invokes it directly, so it must be set before any action reaches a
		/// Model, Video, Audio or similar component, or before an orbit rotation runs.
		/// </summary>
		public delegate GameObject GetTargetObjWithUUID(string uuid);
		public static GetTargetObjWithUUID _FindTargetObjWithUUIDDelegate;
		// 控制器模块名称映射
		enum tControllerStringMap
		{
			Parallel,
			Sequence,
			Loop,
			Delay,
			AllTrue,
			AllFalse,
			All,
			AtLeastOneTrue,
			AtLeastOneFalse,
			NotValueTrue,
			GreaterThan,
			LessThan,
			EqualTo,
			Add,
			Subtract,
			Multiply,
			Divide,
		}




		// 动作映射
		public Dictionary<ActionMap, string> m_ActionMap;
		// 特殊动作映射
		private Dictionary<ActionMap, string> m_SpecActionMap;
		// 类型映射
		private Dictionary<string, string> typeDic;
		// 控制器映射
		private Dictionary<tControllerStringMap, string> m_ControllerStringMap;
		// 全局变量
		private Dictionary<string, float> m_tGlobalVarMap;

		/// <summary>
		/// 构造
		/// </summary>
		public ActionController()
		{
			// The values are the display names used in the graph data. Only the strings are
			// compared, so a node name must match one of them exactly.
			m_ActionMap = new Dictionary<ActionMap, string>
			{
				{ActionMap.onClickUp, "放开"},
				{ActionMap.onClickDown, "点击"},
				{ActionMap.onTriger, "触发"},
				{ActionMap.onEnd, "结束"},
				{ActionMap.onScan, "扫描"},
			};
			m_SpecActionMap = new Dictionary<ActionMap, string>
			{
				{ActionMap.onShow, "显示"},
				{ActionMap.onHide, "隐藏"},
				{ActionMap.onMove, "移动"},
				{ActionMap.onRotate, "旋转"},
				{ActionMap.onScale, "缩放"},
				{ActionMap.onPlay, "开始"},
				{ActionMap.onPause, "暂停"},
				{ActionMap.onStop, "停止"},
			};

			// Maps an ease display name to the name of a DOTween Ease member, which Enum.Parse
			// then converts. An ease_Value missing from this table throws KeyNotFoundException in
			// every tween branch of RunUserDefineAction.
			typeDic = new Dictionary<string, string> 
			{
				{"匀速运动", "Linear"},
				{"加速后回弹", "OutBack"},
				{"匀减速", "OutQuad"},
				{"先加速后减速", "InOutQuad"},
				{"先加速后加速", "InOutCubic"},
			};

			// StartController and ChonseAction pick controller behaviour by comparing
			// componentData.name with these values.
			m_ControllerStringMap = new Dictionary<tControllerStringMap, string>
			{
				{tControllerStringMap.Parallel, "并行执行"},
				{tControllerStringMap.Sequence, "顺序执行"},
				{tControllerStringMap.Loop, "循环执行"},
				{tControllerStringMap.Delay, "定时执行"},
				{tControllerStringMap.AllTrue, "全真后执行"},
				{tControllerStringMap.AllFalse, "全假后执行"},
				{tControllerStringMap.All, "都执行"},
				{tControllerStringMap.AtLeastOneTrue, "至少有一个真就执行"},
				{tControllerStringMap.AtLeastOneFalse, "至少有一个假就执行"},
				{tControllerStringMap.NotValueTrue, "逻辑非为真就执行"},
				{tControllerStringMap.GreaterThan, "大于某值执行"},
				{tControllerStringMap.LessThan, "小于某值执行"},
				{tControllerStringMap.EqualTo, "等于某值执行"},
				{tControllerStringMap.Add, "加计算"},
				{tControllerStringMap.Subtract, "减计算"},
				{tControllerStringMap.Multiply, "乘计算"},
				{tControllerStringMap.Divide, "除计算"},
			};

			// Variable name to value. InitGlobalData clears and refills it, the arithmetic
			// controllers write to it, and the comparison controllers read from it.
			m_tGlobalVarMap =new Dictionary<string, float>();
		}

		/// <summary>
		/// 实例
		/// </summary>
		private static ActionController _instance = null;
		/// <summary>
		/// Created on first access and reused after that, so the tables and m_tGlobalVarMap persist
		/// across events.
		/// </summary>
		public static ActionController Instance
		{
			get
			{
				if(_instance == null)
					_instance = new ActionController();
				
				return _instance;
			}
		}

		/// <summary>
		/// 切分控制器值 &|n
		/// </summary>
		/// <returns>切分的控制器值列表.</returns>
		/// <param name="value">控制器值.</param>
		private List<string> SplitControlValue(string value)
		{
			// Entries are separated by "&|n", and empty entries are dropped. Each entry keeps only
			// the text before its first "&|u". For example, "a&|ux&|nb" becomes ["a", "b"].
			// Sequence uses the result as its ordered list of line ids.
			string[] tArr = value.Split(new string[]{ "&|n" }, StringSplitOptions.RemoveEmptyEntries);
			List<string> tList = new List<string>();
			for(int i = 0; i < tArr.Length; i++)
			{
				int index = tArr[i].IndexOf("&|u");
				if(index != -1)
				{
					string tStr = tArr[i].Substring(0, index);
					tList.Add(tStr);
				}
				else
				{
					tList.Add(tArr[i]);
				}
			}
			return tList; 
		}

		/// <summary>
		/// 切分的计算器值.
		/// </summary>
		private Dictionary<int, List<string>> SplitCalcValue(string value)
		{
			// Keys are the 1-based positions of the "&|n" entries. An entry that does not split
			// into exactly two parts is skipped, but it still uses up its position. For example,
			// "v&|u0&|nw&|u2" gives {1:[v,0], 2:[w,2]}, while "v&|u&|nw&|u2" gives only {2:[w,2]}
			// because the empty part is removed.
			string[] tArr = value.Split(new string[]{ "&|n" }, StringSplitOptions.RemoveEmptyEntries);
			Dictionary<int,List<string>> tempDic = new Dictionary<int,List<string>>();
			for(int i = 0; i < tArr.Length; i++)
			{
				string[] tTmp = tArr[i].Split(new string[]{ "&|u" }, StringSplitOptions.RemoveEmptyEntries);

				if(tTmp.Length == 2)
				{
					List<string> tList = new List<string>();
					tList.Add(tTmp[0]);
					tList.Add(tTmp[1]);
					tempDic[i+1] = tList;
				}
			}
			return tempDic;
		}

		/// <summary>
		/// rotate动画完成回调
		/// </summary>
		struct stRotateReset
		{
			/// <summary>
			/// Holds the rotating object, its original parent and the temporary pivot, which
			/// RotateCompleted uses to undo an orbit rotation.
			/// </summary>
			public GameObject obj;
			public GameObject parent;
			public GameObject center;
		}
		/// <summary>
		/// Timer callback for an orbit rotation. SetParent keeps world position by default, so the
		/// object stays where the pivot's rotation left it while it returns to its old parent. The
		/// pivot is then destroyed and the method returns 0.
		/// </summary>
		private float RotateCompleted(object[] tCheck)
		{
			stRotateReset tData = (stRotateReset)tCheck[0];
			tData.obj.transform.SetParent(tData.parent.transform);
			GameObject.DestroyImmediate(tData.center);
			Debug.Log("RotateCompleted...");
			return 0;
		}

		/// <summary>
		/// 运行自定义动作
		/// </summary>
		/// <returns><c>true</c>, if user define action was run, <c>false</c> otherwise.</returns>
		/// <param name="obj">Object.</param>
		/// <param name="actionName">Action name.</param>
		/// <param name="data">Data.</param>
		/// <param name="deltaTime">Delta time.</param>
		private bool RunUserDefineAction(GameObject obj, string actionName, object data, ref float deltaTime)
		{
			// Returns true whenever actionName matches a built-in action, even if no data was
			// supplied and nothing visible happened. It returns false only for an unmatched name,
			// which makes ChonseAction fall back to animation or media playback. deltaTime is
			// written only by the tween and play branches; the other branches leave the caller's
			// value unchanged.
			if(obj == null)
				return false;
			bool result = true;
			if (m_SpecActionMap[ActionMap.onShow] == actionName)
			{
				obj.gameObject.SetActive(true);
				Debug.Log("Show object...");
			}
			else if (actionName == m_SpecActionMap[ActionMap.onHide])
			{
				obj.gameObject.SetActive(false);
				Debug.Log("Hide object...");
			}
			else if (actionName == m_SpecActionMap[ActionMap.onMove])
			{
				VectorData vData = data as VectorData;
				Debug.Log("DoMove...");
				if (data != null)
				{
					// The tween duration becomes the action's duration, so any follow-on lines
					// wait until the move finishes.
					deltaTime = (float)vData.time_Value;
					obj.transform.DOLocalMove(new Vector3((float)vData.vector_x_Value, (float)vData.vector_y_Value, (float)vData.vector_z_Value),
					                          (float)vData.time_Value).SetEase((Ease)System.Enum.Parse(typeof(DG.Tweening.Ease), typeDic[vData.ease_Value]));
				}
			}
			else if (actionName == m_SpecActionMap[ActionMap.onRotate])
			{
				if (data != null)
				{
					VectorData vData = data as VectorData;
					Debug.Log("DoRotate...x=" + vData.vector_x_Value + ",y=" + vData.vector_y_Value + ",z=" + vData.vector_z_Value);
					deltaTime = (float)vData.time_Value;
					// Type "2" orbits around another object. A new pivot is placed at that
					// object's position and made the parent, its local rotation is increased by
					// the given angles (LocalAxisAdd), and a timer fires RotateCompleted after
					// deltaTime. For any other type, deltaTime stays set to the tween time.
					if (vData.rotation_Type == "2" && vData.rotation_uuid != null)
					{
						Debug.Log("绕转");
						GameObject tGameObj = _FindTargetObjWithUUIDDelegate(vData.rotation_uuid);
						if (tGameObj != null)
						{
							GameObject dummyObj = new GameObject("rotateCenter");
							dummyObj.gameObject.layer = obj.gameObject.layer;
							dummyObj.transform.position = tGameObj.transform.position;
							// The original parent is captured before reparenting so
							// RotateCompleted can restore it.
							GameObject obj_parent = obj.transform.parent.gameObject;
							obj.transform.SetParent(dummyObj.transform);
							Tweener tTweener = dummyObj.transform.DOLocalRotate(new Vector3((float)vData.vector_x_Value, (float)vData.vector_y_Value, (float)vData.vector_z_Value), (float)vData.time_Value, RotateMode.LocalAxisAdd);
							tTweener.SetEase((Ease)System.Enum.Parse(typeof(DG.Tweening.Ease), typeDic[vData.ease_Value]));
							stRotateReset tData;
							tData.obj = obj;
							tData.center = dummyObj;
							tData.parent = obj_parent;
							TimerController.SetTimer(RotateCompleted, new object[]{tData}, deltaTime, 0, false, 1);
						}
						else
						{
							// The orbit target was not found, so the action takes no time and
							// follow-on lines run at once.
							deltaTime = 0;
							Debug.Log("can not find rotate around obj.."+vData.rotation_uuid);
						}
					}
					else if (vData.rotation_Type == "1")
					{
						// Type "1" rotates the object in place, adding the angles to its current
						// local rotation rather than setting them.
						obj.transform.DOLocalRotate(new Vector3((float)vData.vector_x_Value, (float)vData.vector_y_Value, (float)vData.vector_z_Value),
						                            (float)vData.time_Value, RotateMode.LocalAxisAdd).SetEase((Ease)System.Enum.Parse(typeof(DG.Tweening.Ease), typeDic[vData.ease_Value]));
					}
					else if (vData.rotation_Type == null)
					{
						Debug.Log("rotate_type = null...");
					}
				}
			}
			else if (actionName == m_SpecActionMap[ActionMap.onScale])
			{
				Debug.Log("DoScale...");
				if (data != null)
				{
					VectorData vData = data as VectorData;
					deltaTime = (float)vData.time_Value;
					obj.transform.DOScale(new Vector3((float)vData.vector_x_Value, (float)vData.vector_y_Value, (float)vData.vector_z_Value),
					                      (float)vData.time_Value).SetEase((Ease)System.Enum.Parse(typeof(DG.Tweening.Ease), typeDic[vData.ease_Value]));
				}
			}
			else if (actionName == m_SpecActionMap[ActionMap.onPlay])
			{
				// For play, pause and stop, data is a tag rather than vector data. ChonseAction
				// passes "video" for Video components and "mp3" for Audio components.
				string tPlatform = data.ToString();
				if (tPlatform == "video")
				{
					MediaPlayer tMedia = obj.transform.Find("MediaPlayer").GetComponent<MediaPlayer>();
					if (tMedia != null)
					{
						obj.GetComponent<VideoModel>().Video_Play();
						// The duration is reported in milliseconds and converted to seconds; for
						// example, 12500 ms gives 12.5.
						deltaTime = tMedia.Info.GetDurationMs() / 1000f;
						Debug.Log("deltaTime = " + deltaTime);
					}
				}
				else if (tPlatform == "mp3")
				{
					// The audio object is activated before playing, because hide may have
					// deactivated it.
					obj.gameObject.SetActive(true);
					MusicPlayer tMusicPlayer = obj.GetComponent<MusicPlayer>();
					if (tMusicPlayer != null)
					{
						tMusicPlayer.play();
						deltaTime = tMusicPlayer.GetTime();
					}
				}
			}
			else if (actionName == m_SpecActionMap[ActionMap.onPause])
			{
				string tPlatform = data.ToString();
				if (tPlatform == "video")
				{
					MediaPlayer tMedia = obj.transform.Find("MediaPlayer").GetComponent<MediaPlayer>();
					if (tMedia != null)
					{
						tMedia.Pause();
					}
				}
				else if (tPlatform == "mp3")
				{
					MusicPlayer tMusicPlayer = obj.GetComponent<MusicPlayer>();
					if (tMusicPlayer != null)
					{
						tMusicPlayer.pause();
					}
				}
			}
			else if (actionName == m_SpecActionMap[ActionMap.onStop])
			{
				string tPlatform = data.ToString();
				if (tPlatform == "video")
				{
					MediaPlayer tMedia = obj.transform.Find("MediaPlayer").GetComponent<MediaPlayer>();
					if (tMedia != null)
					{
						obj.GetComponent<VideoModel>().Video_Stop();
					}
				}
				else if (tPlatform == "mp3")
				{
					MusicPlayer tMusicPlayer = obj.GetComponent<MusicPlayer>();
					if (tMusicPlayer != null)
					{
						tMusicPlayer.stop();
					}
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// 播放动画
		/// </summary>
		/// <returns>The animation length.</returns>
		/// <param name="obj">Object.</param>
		/// <param name="aniName">Animation name.</param>
		private float PlayAnimation(GameObject obj, string aniName)
		{
			// Checks for a legacy Animation on the object or its children first, and only then for
			// an Animator. The result is the clip length in seconds, or 0 when there is no object,
			// no component or no clip with that name.
			Debug.Log(aniName);
			if (obj == null)
			{
				return 0;
			}
			Animation tAni = obj.GetComponentInChildren<Animation>();
			if (tAni != null)
			{
				tAni.Play(aniName);
				Debug.Log("find anim...");
				return tAni.GetClip(aniName) != null ? tAni.GetClip(aniName).length : 0;
			}
			Animator tAnimator = obj.GetComponentInChildren<Animator>();
			if (tAnimator != null)
			{
				Debug.Log("find mator...");
				// With an Animator, the clip is found by name among the controller's clips. It is
				// played on layer 0 from normalized time 0, so it always restarts from the
				// beginning.
				AnimationClip[] arrs = tAnimator.runtimeAnimatorController.animationClips;
				for (int i = 0; i < arrs.Length; i++)
				{
					if (arrs[i].name == aniName)
					{
						Debug.Log("arrs[i] = " + arrs[i].name + ",targetName = " + aniName);
						tAnimator.Play(aniName, 0, 0);
						return arrs[i].length;
					}
				}
				Debug.Log("can notfind ani name ...");
			}
			return 0;
		}

		/// <summary>
		/// 根据id获取节点列表中的index
		/// </summary>
		/// <returns>The node index.</returns>
		/// <param name="componentData">Component data.</param>
		/// <param name="nodeID">Node I.</param>
		private int GetNodeIndex(ComponentData componentData, string nodeID, bool bRight)
		{
			// Returns the node's own index field, not its list position, and returns -1 when no
			// node has this id. ChonseAction uses the left node's index to find the matching right
			// node.
			if (bRight)
			{
				for (int i = 0; i < componentData.rightNodeList.Count; i++)
				{
					if (nodeID == componentData.rightNodeList[i].id)
					{
						return componentData.rightNodeList[i].index;
					}
				}
			}
			else
			{
				for (int i = 0; i < componentData.leftNodeList.Count; i++)
				{
					if (nodeID == componentData.leftNodeList[i].id)
					{
						return componentData.leftNodeList[i].index;
					}
				}
			}
			return (-1);
		}

		/// <summary>
		/// 左边的节点是否是指定的节点
		/// </summary>
		/// <returns>The left node.</returns>
		/// <param name="action">Action.</param>
		/// <param name="componentData">Component data.</param>
		private NodeData CheckLeftNode(string action, ComponentData componentData)
		{
			// Returns the first left node whose name or id equals action, or null if there is
			// none.
			for (int i = 0; i < componentData.leftNodeList.Count; i++)
			{
				if (action == componentData.leftNodeList[i].nodeName || action == componentData.leftNodeList[i].id)
				{
					return componentData.leftNodeList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// 边边的节点是否是指定节点
		/// </summary>
		/// <returns>The right node, or null.</returns>
		/// <param name="action">Action.</param>
		/// <param name="componentData">Component data.</param>
		private NodeData CheckRightNode(string action, ComponentData componentData)
		{
			// Same as CheckLeftNode but for the right list. BeginLoopCheck uses it so an event can
			// match either a node name or an id.
			for (int i = 0; i < componentData.rightNodeList.Count; i++)
			{
				if (action == componentData.rightNodeList[i].nodeName || action == componentData.rightNodeList[i].id)
				{
					return componentData.rightNodeList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// 获取指定index的节点数据
		/// </summary>
		/// <returns>The node with index.</returns>
		/// <param name="componentData">Component data.</param>
		/// <param name="index">Index.</param>
		private NodeData GetNodeWithIndex(ComponentData componentData, int index, bool bRight)
		{
			// Matches the index field. An index of -1 from GetNodeIndex therefore yields null
			// unless some node carries -1.
			if (bRight)
			{
				for (int i = 0; i < componentData.rightNodeList.Count; i++)
				{
					if (componentData.rightNodeList[i].index == index)
					{
						return componentData.rightNodeList[i];
					}
				}
			}
			else
			{
				for (int i = 0; i < componentData.leftNodeList.Count; i++)
				{
					if (componentData.leftNodeList[i].index == index)
					{
						return componentData.leftNodeList[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 获取连接线连接的节点数据
		/// </summary>
		/// <returns>The line link node.</returns>
		/// <param name="lineID">Line I.</param>
		private LineData GetLineLinkNode(string lineID)
		{
			// A line connects a start node to an end node; only nodeEndID is used here.
			return GraphicsDataParser.GetInstance().Data.GetLineDataWithID(lineID);
		}

		/// <summary>
		/// 图文内容的显示时长
		/// </summary>
		/// <returns>The display time.</returns>
		/// <param name="path">Path.</param>
		private float ShowImgText(string path, float alpha)
		{
			// Ignores both arguments and returns a fixed constant as the display duration.
			return 4294967296f;
		}


		/// <summary>
		/// 执行连接线指向的动作
		/// </summary>
		/// <returns>The action time.</returns>
		/// <param name="tData">Component data, path and line id.</param>
		private float ChonseAction(object[] tData)
		{
			// tData is {component, path, line id}. The line's end node may belong to a different
			// component than the one passed in; in that case the owning component is looked up by
			// the parent id.
			LineData tLineData = GetLineLinkNode(tData[2].ToString());

			if (tLineData == null)
			{
				Debug.Log("lineNode null...");
				return 0;
			}
			string tParenID = GraphicsDataParser.GetInstance().Data.GetParentDataID(tLineData.nodeEndID);

			ComponentData tComponentData = tData[0] as ComponentData;
			if (tComponentData.id != tParenID)
			{
				tComponentData = GraphicsDataParser.GetInstance().Data.GetComponentDataWithID(tParenID);
			}

			bool bAction = false;
			// The end node is on the component's left (input) side. The right node with the same
			// index is its output, and bAction records whether that output has lines to continue
			// to.
			int index = GetNodeIndex(tComponentData, tLineData.nodeEndID, false);
			NodeData nodeData = GetNodeWithIndex(tComponentData, index, true);

			if (nodeData != null && nodeData.linesID.Count > 0)
			{
				bAction = true;
			}

			float fActionTime = 0;
			if (tComponentData.type == ComponentType.Model || 
				tComponentData.type == ComponentType.Texture ||
				tComponentData.type == ComponentType.Particle ||
				tComponentData.type == ComponentType.Texture ||
				tComponentData.type == ComponentType.Light || 
				tComponentData.type == ComponentType.objText)
			{
				GameObject tGameObj = _FindTargetObjWithUUIDDelegate(tComponentData.graphObjID);
				if (tGameObj == null)
				{
					Debug.Log("find model null... ：" + tComponentData.graphObjID);
				}
				if (tGameObj != null)
				{
					NodeData endNdoe = GetNodeWithIndex(tComponentData, index, false);
					// The end node's name is the action, with its vectorData as tween parameters.
					// Names that are not built-in actions are treated as animation clip names.
					bool deal = RunUserDefineAction(tGameObj, endNdoe.nodeName, endNdoe.vectorData, ref fActionTime);
					Debug.Log(endNdoe.nodeName);
					if (!deal)
					{
						fActionTime =PlayAnimation(tGameObj, endNdoe.nodeName);
					}
				}
			}
			else if (tComponentData.type == ComponentType.Video)
			{
				GameObject tGameObj = _FindTargetObjWithUUIDDelegate(tComponentData.graphObjID);
				if (tGameObj == null)
				{
					Debug.Log("find model null...");
				}
				if (tGameObj != null)
				{
					NodeData endNdoe = GetNodeWithIndex(tComponentData, index, false);
					Debug.Log(endNdoe.nodeName);
					// If the node name is not a built-in action, the video is played directly and
					// its duration is taken from the media.
					bool deal = RunUserDefineAction(tGameObj, endNdoe.nodeName, "video", ref fActionTime);
					if (!deal)
					{
						MediaPlayer tMedia = tGameObj.transform.Find("MediaPlayer").GetComponent<MediaPlayer>();
						
						if (tMedia != null)
						{
							Debug.Log(tGameObj);
							tMedia.Play();
							fActionTime = tMedia.Info.GetDurationMs() / 1000f;
							Debug.Log("deltaTime = " + fActionTime);
						}
					}
				}
			}
			else if (tComponentData.type == ComponentType.Audio)
			{
				
				GameObject tGameObj = _FindTargetObjWithUUIDDelegate(tComponentData.graphObjID);
				if (tGameObj == null)
				{
					Debug.Log("find model null...");
				}
				if (tGameObj != null)
				{
					NodeData endNdoe = GetNodeWithIndex(tComponentData, index, false);
					Debug.Log(endNdoe.nodeName);
					
					// If the node name is not a built-in action, the audio object is activated and
					// played, and its length is used as the duration.
					bool deal = RunUserDefineAction(tGameObj, endNdoe.nodeName, "mp3", ref fActionTime);
					if (!deal)
					{
						tGameObj.gameObject.SetActive(true);
						MusicPlayer tMusic = tGameObj.GetComponent<MusicPlayer>();
						if (tMusic != null)
						{
							tMusic.play();
							fActionTime = tMusic.GetTime();
						}
					}
				}
			}
			else if (tComponentData.type == ComponentType.ImgText)
			{
				// The content file name is built from the component name with its prefix removed,
				// then joined as path + "/Data/ContentImage" + content + ".txt".
				string content = tComponentData.name.Replace("图文内容\r", string.Empty);
				Debug.Log(tData[1].ToString()+","+content+","+tComponentData.name );
				string path = tData[1] + "/Data/ContentImage" + content + ".txt";
				fActionTime = ShowImgText(path, 1);
			}
			else if (tComponentData.type == ComponentType.Control)
			{
				// Only the Delay controller returns a non-zero value, which is its delay.
				fActionTime = StartController(tComponentData, tData[1].ToString());
			}
			Debug.Log("ani time = " + fActionTime);
			// Follow-on lines are scheduled here only for non-controller components and the four
			// arithmetic controllers. The other controllers run their own outputs inside
			// StartController.
			if (tComponentData.type == ComponentType.Control && 
				tComponentData.name == m_ControllerStringMap[tControllerStringMap.Add] || 
				tComponentData.name == m_ControllerStringMap[tControllerStringMap.Subtract] || 
				tComponentData.name == m_ControllerStringMap[tControllerStringMap.Multiply] || 
				tComponentData.name == m_ControllerStringMap[tControllerStringMap.Divide] || 
				tComponentData.type != ComponentType.Control)
			{
				if (bAction)
				{
					// Passes the output node's id, which BeginLoopCheck matches through
					// CheckRightNode.
					object[] arr = {tComponentData, tData[1], nodeData.id};
					// Follow-on lines start only after fActionTime, the duration of this action.
					ulong id = TimerController.SetTimer(BeginLoopCheck, arr, fActionTime, 0, false, 1);
				}
			}
			return fActionTime;
		}


		/// <summary>
		/// 运行动作
		/// </summary>
		/// <returns>The action.</returns>
		/// <param name="tData">T data.</param>
		private float RunAction(object[] tData)
		{
			// tData is {component, path, NodeData}. All of the node's lines start at once, and the
			// method returns the longest duration. For example, durations of 1.5, 3 and 0 give 3;
			// a node with no lines gives 0.
			List<float> tTime = new List<float>();
			NodeData nodeData = tData[2] as NodeData;
			for (int i = 0; i < nodeData.linesID.Count; i++)
			{
				string tLine = nodeData.linesID[i];
				Debug.Log(tLine);
				object[] tMsg = {tData[0], tData[1], tLine};
				float fTime = ChonseAction(tMsg);
				tTime.Add(fTime);
			}
			//取tTime中最大的数
			float max = 0;
			for (int i = 0; i < tTime.Count; i++)
			{
				if (max < tTime[i])
				{
					max = tTime[i];
				}
			}
			return max;
		}

		/// <summary>
		/// 模板控制器 顺序执行
		/// </summary>
		/// <returns>The review.</returns>
		private float Sequence(object[] tData)
		{
			try
			{
				// tData is {component, path, index, list of line ids}. Each call runs one line and
				// then reschedules itself with the same array after that line's duration. Because
				// tData[2] is overwritten, the next call sees the next index.
				ComponentData tComponentData = tData[0] as ComponentData;
				string tControlModelID = tData[1].ToString();
				int index = int.Parse(tData[2].ToString());
				List<string> tArr = tData[3] as List<string>;
				Debug.Log(tArr.Count + "," + index + "," + tArr[index]);
				object[] tMsg = {tComponentData, tControlModelID, tArr[index]};
				float fTime = ChonseAction(tMsg);
				//继续执行1个完成后的动作
				if (index < tArr.Count)
				{
					Debug.Log("next line :" + tArr[index]);
					tData[2] = index+1;
					TimerController.SetTimer(Sequence, tData, fTime, 0, false, 1);
				}
				// With 3 ids, the indices run 0, 1 and 2, and a call is scheduled for index 3. At
				// that point tArr[index] throws, the catch returns 0, and the chain ends. Any
				// other exception also ends it silently.
				return 0;
			}
			catch
			{
				return 0;
			}
		}

		/// <summary>
		/// 模板控制器 循环执行
		/// </summary>
		/// <returns>The action.</returns>
		/// <param name="tData">T data.</param>
		private float LoopAction(object[] tData)
		{
			// tData is {component, path, right NodeData, count, current pass}. Each pass runs all
			// of the node's lines and waits for the longest one before the next pass. With a count
			// of 3 starting at 1, there are passes 1, 2 and 3; a count of 0 or 1 still gives one
			// pass.
			ComponentData tComponentData = tData[0] as ComponentData;
			string tControlModelID = tData[1].ToString();
			NodeData tNodeData = tData[2] as NodeData;
			int tCount = int.Parse(tData[3].ToString());
			int tIndex = int.Parse(tData[4].ToString());
			Debug.Log("当前第" + tIndex + "次循环");

			object[] tMsg = {tComponentData, tControlModelID, tNodeData};
			float oneAni = RunAction(tMsg);
			//继续执行指定次数
			if (tIndex < tCount)
			{
				tData[4] = tIndex+1;
				TimerController.SetTimer(LoopAction, tData, oneAni, 0, false, 1);
			}
			return 0;
		}

		/// <summary>
		/// 检查修改LineID执行动作
		/// </summary>
		/// <returns>The review.</returns>
		/// <param name="tCheck">Component data, path and node name or id.</param>
		private float BeginLoopCheck(object[] tCheck)
		{
			// tCheck[2] is a node name or id. A missing node, or a node with no lines, ends the
			// chain here and returns 0.
			string nextModelID = tCheck[2] as string;
			ComponentData tComponentData = tCheck[0] as ComponentData;
			NodeData tNodeData = CheckRightNode(nextModelID, tComponentData);

			if (tNodeData == null)
			{
				Debug.Log("find right node null,CheckName = " + nextModelID);
				return 0;
			}
			if (tNodeData.linesID == null || tNodeData.linesID.Count == 0)
			{
				Debug.Log("find action =" + nextModelID + ",找不到可以执行的动作..");
				return 0;
			}
			object[] tMsg = {tCheck[0], tCheck[1], tNodeData};
			RunAction(tMsg);
			return 0;
		}



		/// <summary>
		/// 收到点击交互事件
		/// </summary>
		/// <param name="action">Action.</param>
		/// <param name="modelID">Model I.</param>
		/// <param name="path">Path.</param>
		private void CheckEvent(string action, string modelID, string path)
		{
			// path is joined directly with "data.txt", so it must end with a separator. The file
			// is only checked for existence here; its contents were parsed in InitGlobalData.
			string realPath = path + "data.txt";
			Debug.Log("realPath = " + realPath);
			if (!File.Exists(realPath))
			{
				Debug.Log("找不到动画配置文件!");
				return;
			}

			ComponentData tComponentData = GraphicsDataParser.GetInstance().Data.GetComponentDataWithUUID(modelID);

			if (tComponentData == null)
			{
				Debug.Log("can not find componentData,modelID =" + modelID);
			}
			else
			{
				// The event's action name goes into tCheck[2], so an event runs the right node
				// whose name or id equals it.
				object[] tMsg = {tComponentData, path, action};

				BeginLoopCheck(tMsg);
			}
			
		}

		private bool IsModelActionStart(string modelID)
		{
			return false;
		}




		/// <summary>
		/// 启动控制器
		/// </summary>
		/// <returns>The delay time.</returns>
		/// <param name="componentData">Component data.</param>
		/// <param name="path">Path.</param>
		private float StartController(ComponentData componentData, string path)
		{
			// Picks the controller by componentData.name. The return value is non-zero only for
			// Delay; every other branch returns 0, so ChonseAction schedules nothing extra for
			// them.
			float fDelay = 0;
			if (componentData.name == m_ControllerStringMap[tControllerStringMap.Sequence])
			{
				NodeData tNodeData = GetNodeWithIndex(componentData, 0, true);
				// The right node 0 controlValue lists line ids in the order they will run.
				List<string> tArr = SplitControlValue(tNodeData.controlValue);
				object[] tMsg = {componentData, path, 0, tArr};
				Sequence(tMsg);
			}
			else if (componentData.name == m_ControllerStringMap[tControllerStringMap.Parallel])
			{
				NodeData tNodeData = GetNodeWithIndex(componentData, 0, true);
				object[] tMsg = {componentData, path, tNodeData};
				RunAction(tMsg);
			}
			else if (componentData.name == m_ControllerStringMap[tControllerStringMap.Delay])
			{
				NodeData tRightNodeData = GetNodeWithIndex(componentData, 0, true);
				NodeData tLeftNodeData = GetNodeWithIndex(componentData, 0, false);
				object[] tMsg = {componentData, path, tRightNodeData};

				// The left node 0 controlValue holds seconds, parsed with float.Parse in the
				// current culture. For example, "2.5" runs right node 0's lines after 2.5 s and
				// returns 2.5.
				fDelay = float.Parse(tLeftNodeData.controlValue);
				TimerController.SetTimer(RunAction, tMsg, fDelay, 0, false, 1);
			}
			else if (componentData.name == m_ControllerStringMap[tControllerStringMap.Loop])
			{
				NodeData tLeftNodeData = GetNodeWithIndex(componentData, 0, false);
				NodeData tRightNodeData = GetNodeWithIndex(componentData, 0, true);
				// The left node 0 controlValue is the pass count, and counting starts at pass 1.
				int count = int.Parse(tLeftNodeData.controlValue);

				object[] tMsg = {componentData, path, tRightNodeData, count, 1};
				LoopAction(tMsg);
			}
			//四则计算
			else if (componentData.name == m_ControllerStringMap[tControllerStringMap.Add] ||
				componentData.name == m_ControllerStringMap[tControllerStringMap.Subtract] ||
				componentData.name == m_ControllerStringMap[tControllerStringMap.Multiply] ||
				componentData.name == m_ControllerStringMap[tControllerStringMap.Divide])
			{
				NodeData tRightNodeData = GetNodeWithIndex(componentData, 0, true);

				// There are three "name&|uvalue" entries. Entry 1 names the target variable.
				// Entries 2 and 3 are operands: each uses the global value if its name exists,
				// otherwise its parsed literal. If the target is not a global, nothing is
				// computed.
				Dictionary<int, List<string>> tCalcDic = SplitCalcValue(tRightNodeData.controlValue);
				if (m_tGlobalVarMap.ContainsKey(tCalcDic[1][0]))
				{
					float tResult = m_tGlobalVarMap[tCalcDic[1][0]];
					float tLeftValue = 0;
					if (m_tGlobalVarMap.ContainsKey(tCalcDic[2][0]))
					{
						tLeftValue = m_tGlobalVarMap[tCalcDic[2][0]];
					}
					else
					{
						tLeftValue = float.Parse(tCalcDic[2][1]);
					}
					float tRightValue = 0;
					if (m_tGlobalVarMap.ContainsKey(tCalcDic[3][0]))
					{
						tRightValue = m_tGlobalVarMap[tCalcDic[3][0]];
					}
					else
					{
						tRightValue = float.Parse(tCalcDic[3][1]);
					}
					// Example: with globals {s:5}, the value "s&|u0&|ns&|u0&|nx&|u3" under Add
					// gives 5 + 3 = 8, which is stored back into s. Float division by 0 gives
					// Infinity or NaN rather than throwing.
					if (componentData.name == m_ControllerStringMap[tControllerStringMap.Add])
					{
						tResult = tLeftValue + tRightValue;
					}
					else if (componentData.name == m_ControllerStringMap[tControllerStringMap.Subtract])
					{
						tResult = tLeftValue - tRightValue;
					}
					else if (componentData.name == m_ControllerStringMap[tControllerStringMap.Multiply])
					{
						tResult = tLeftValue * tRightValue;
					}
					else if (componentData.name == m_ControllerStringMap[tControllerStringMap.Divide])
					{
						tResult = tLeftValue / tRightValue;
					}
					Debug.Log("result = " + tResult);
					m_tGlobalVarMap[tCalcDic[1][0]] = tResult;
				}
			}
			else if (componentData.name == m_ControllerStringMap[tControllerStringMap.GreaterThan] ||
				componentData.name == m_ControllerStringMap[tControllerStringMap.LessThan] ||
				componentData.name == m_ControllerStringMap[tControllerStringMap.EqualTo])
			{
				NodeData tLeftNodeData = GetNodeWithIndex(componentData, 0, false);
				// The expected format is "variableName&|uvalue". Right node 0's lines run only
				// when the variable is a global and the comparison holds.
				string [] tArr = tLeftNodeData.controlValue.Split(new string[]{"&|u"}, StringSplitOptions.RemoveEmptyEntries);
				if (tArr.Length != 2)
				{
					Debug.Log("大小判断模块格式不对");
					return 0;
				}
				// EqualTo compares floats exactly, so a computed value must match the parsed
				// literal exactly.
				if (m_tGlobalVarMap.ContainsKey(tArr[0]))
				{
					if (componentData.name == m_ControllerStringMap[tControllerStringMap.GreaterThan])
					{
						if (m_tGlobalVarMap[tArr[0]] > float.Parse(tArr[1]))
						{
							NodeData tRightNodeData = GetNodeWithIndex(componentData, 0, true);
							object[] tMsg = {componentData, path, tRightNodeData};
							RunAction(tMsg);
						}
						else
						{
							Debug.Log("判断结果为假,不执行");
						}
					}
					else if (componentData.name == m_ControllerStringMap[tControllerStringMap.LessThan])
					{
						if (m_tGlobalVarMap[tArr[0]] < float.Parse(tArr[1]))
						{
							NodeData tRightNodeData = GetNodeWithIndex(componentData, 0, true);
							object[] tMsg = {componentData, path, tRightNodeData};
							RunAction(tMsg);
						}
						else
						{
							Debug.Log("判断结果为假,不执行");
						}
					}
					else if (componentData.name == m_ControllerStringMap[tControllerStringMap.EqualTo])
					{
						if (m_tGlobalVarMap[tArr[0]] == float.Parse(tArr[1]))
						{
							NodeData tRightNodeData = GetNodeWithIndex(componentData, 0, true);
							object[] tMsg = {componentData, path, tRightNodeData};
							RunAction(tMsg);
						}
						else
						{
							Debug.Log("判断结果为假,不执行");
						}
					}
				}
				else
				{
					Debug.Log("can not find global data,uuid = " + tArr[1]);
				}
			}

			return fDelay;
		}





		/// <summary>
		/// 检查监听
		/// </summary>
		/// <param name="action">Action.</param>
		/// <param name="modelID">Model I.</param>
		/// <param name="path">Path.</param>
		public void Check(string action, string modelID, string path)
		{
			// IsModelActionStart always returns false, so every call goes to CheckEvent.
			if(!IsModelActionStart(modelID))
				CheckEvent(action, modelID, path);
			else
				Debug.Log("动画进行中...");
		}


		/// <summary>
		/// 停止所有动作
		/// </summary>
		public void StopAllAction()
		{
			// Only TimerController is told to stop. Tweens and media already started are not
			// touched by this method.
			TimerController.StopAllTimers();
		}


		public void InitGlobalData(string path)
		{
			// If data.txt is missing, the method returns before the table is cleared, so earlier
			// variables are kept.
			string realPath = path + "data.txt";
			Debug.Log("realPath = " + realPath);
			if (!File.Exists(realPath))
			{
				Debug.Log("找不到动画配置文件!");
				return ;
			}
			//解析数据
			string[] tArr = File.ReadAllLines(realPath);
			GraphicsDataParser.GetInstance().StartParser(tArr);
			// The table is cleared once the graph is parsed, so it stays empty if NoisyData.txt is
			// absent.
			m_tGlobalVarMap.Clear();
			string otherPath = path + "Data/NoisyData.txt";
			Debug.Log("globaldata  = " + otherPath);
			
			if (File.Exists(otherPath))
			{
				string tJsonText = File.ReadAllText(otherPath);
				JsonData tJsonData = JsonMapper.ToObject(tJsonText);
				// Only the first element whose type is "globalDate" is read, because of the break.
				// Its "path" string holds "&|n" entries. Only three-part "&|u" entries are kept,
				// with the third part parsed as the value; for example, "hp&|ux&|u10&|nmp&|ux&|u5"
				// gives hp=10 and mp=5.
				for (int i = 0; i < tJsonData.Count; i++)
				{
					string tGlobalType = tJsonData[i]["type"].ToString();
					if (tGlobalType == "globalDate")
					{
						string tGlobalData = tJsonData[i]["path"].ToString();
						string[] tGlobalArr = tGlobalData.Split(new string[]{"&|n"}, StringSplitOptions.RemoveEmptyEntries);
						Debug.Log("tArr len = " +tGlobalArr.Length);
						for (int j = 0; j < tGlobalArr.Length; j++)
						{
							
							string[] tTmpStr = tGlobalArr[j].Split(new string[]{"&|u"}, StringSplitOptions.RemoveEmptyEntries);
							Debug.Log("tTmp len = "+tTmpStr.Length+",tArr[i] = "+tGlobalArr[j]);
							if (tTmpStr.Length == 3)
							{
								m_tGlobalVarMap[tTmpStr[0]] = float.Parse(tTmpStr[2]);
								Debug.Log(tTmpStr[0] + "," + tTmpStr[1] + "," + tTmpStr[2]);
							}
						}
						break;
					}
				}
			}
		}
	}
}
