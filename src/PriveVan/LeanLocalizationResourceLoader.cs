using System.Collections.Generic;
using UnityEngine;
using Lean.Localization;
using System;
using System.IO;
using CommonClasses;
#if UNITY_EDITOR
using UnityEditor;
using UnityEditor.SceneManagement;
#endif

namespace PriveVan
{
	public class LeanLocalizationResourceLoader : MonoBehaviour
	{

		[GetComponent]
		public LeanLocalization localization;
		[GetComponent]
		LeanLocalizationResourceLoader loader;
		[ReadOnly]
		public string saveDateTime;
		[ReadOnly]
		public List<string> langaugeList;

		public List<string> fileLangauge;
		public DateTime saveTime;

		[ContextMenu("[Warning] Get Localization Langauge")]
		public void getLangauges()	//Localization 이미지 데이터를 셋업시, 다국어/폰트 데이터 불러오기
		{
			loader.langaugeList = new List<string>();

			for (int i = 0; i < localization.Languages.Count; i++)
			{
				loader.langaugeList.Add(localization.Languages [i]);
			}
			SetDirty (loader);
		}

		[ContextMenu("[Warning] Get Localization Resource")]
		public void getResource()
		{
			//File_Path에 설정된 경로에서 다국어 파일명들 불러오기
			string resourceFolderName = "LocalizationResources";
			string fullPath = string.Format ("{0}/Resources/{1}", Application.dataPath,resourceFolderName);

			//설정한 File_Path가 올바른 경로가 아닐경우 오류발생
			if (!Directory.Exists(fullPath))
			{
				saveDateTime = "Error";
				return;
			}

			localization.Phrases.RemoveRange(0,localization.Phrases.Count);

			DirectoryInfo[] directoryInfo = new DirectoryInfo(fullPath).GetDirectories ();

			for (int i = 0; i < directoryInfo.Length; i++)
			{				
				if(directoryInfo[i].GetFiles().Length == 0)
					continue;
				
				LeanPhrase phrase = localization.AddPhrase (directoryInfo [i].Name);

				FileInfo[] fileInfo = directoryInfo [i].GetFiles ();

				string directoryName = directoryInfo [i].Name;

				for (int j = 0; j < fileInfo.Length; j++)
				{
					if(fileInfo[j].Name.Contains(".meta"))
						continue;
					for (int k = 0; k < Math.Min(loader.langaugeList.Count, loader.fileLangauge.Count); k++)
					{
						if (fileInfo [j].Name.Contains (loader.fileLangauge[k]))
						{	
							string fileName = Path.GetFileNameWithoutExtension(fileInfo[j].Name);
							string savefilePath = string.Format ("{0}/{1}/{2}",resourceFolderName,directoryName,fileName);

							if(Resources.Load<Sprite> (savefilePath) == null)
                            {
								Debug.LogError(string.Format("[Error_Localization] '{0}' 's texture type must be set to 'Sprite'",fileName));
								saveDateTime = "Error";
								return;
							}

							// 파일명, 텍스테이블 번호, 실제 텍스쳐, 폰트사용유무를 변수에 저장
							LeanTranslation phraseTranslation = new LeanTranslation ();
							phraseTranslation.Language = loader.langaugeList [k];
							phraseTranslation.Text = phrase.Name;
							phraseTranslation.Object = Resources.Load<Sprite> (savefilePath);

							Debug.LogWarning(string.Format("'{0}' is add to localization_phrases",fileName));

							phrase.Translations.Add (phraseTranslation);
							break;
						}
					}
				}
			}

			//이후 작업시 저장시간을 기록
			saveTime = DateTime.Now;
			saveDateTime = string.Format ("({0}) {1}", saveTime.ToString ("yyMMdd"), saveTime.ToString ("HH:mm:ss"));
			SetDirty (localization);

			Debug.LogWarning("Get Localization Resource 완료");
		}

		private static void SetDirty(UnityEngine.Object target)
		{
			#if UNITY_EDITOR
			EditorUtility.SetDirty(target);
			EditorSceneManager.MarkSceneDirty(EditorSceneManager.GetActiveScene());
			#endif
		}
	}
}
