/*
 * Save-game window that lists existing .save files newest first, fills in a timestamp as the
 * default name, and saves through MainManager. The names list built by UpdateSaveFile drives the
 * overwrite confirmation on the save button. The pause flag pairs the pause in OnShowUpdate with
 * the resume in OnHide.
 */
using System;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;
using System.IO;
using System.Collections.Generic;

public class Wnd_Save : Window
{
    private UI_Wnd_Save UIInfo;
    private bool pause;
    private List<string> names = new List<string>();

    public static Wnd_Save Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_Save>();
        }
    }

    protected override void OnInit()
    {
        UIInfo = UI_Wnd_Save.CreateInstance();
        contentPane = UIInfo;
        UIInfo.opaque = false;
        modal = true;

        closeButton = UIInfo.m_frame.m_n5;

        // Accepts one or more characters other than slashes, colon, asterisk, question mark,
        // double quote, angle brackets, pipe or comma, so the typed name can be used as a file
        // name.
        UIInfo.m_input.m_title.restrict = @"^[^\\/:*?""<>|,]+$";

        UIInfo.m_n3.onClick.Add(delegate ()
        {
            string nm = UIInfo.m_input.text;
            // Trimming makes whitespace-only input empty, so it gets the empty-name message.
            nm = nm.Trim();
            if (GameUlt.WordCheck(nm))
            {
                Wnd_Message.Show(TFMgr.Get("文中含有敏感词汇，请斟酌后重书。"), 1);
                return;
            }

            if (string.IsNullOrEmpty(nm))
            {
                Wnd_Message.Show(TFMgr.Get("请输入存档名"), 1);
                return;
            }
            else if (names.Contains(nm))
            {
                Wnd_Message.Show(string.Format(TFMgr.Get("确定要覆盖存档{0}吗？"), nm), 2, (rs) =>
                {
                    // A reply of "1" means the overwrite was confirmed; any other reply saves
                    // nothing.
                    if (rs == "1")
                    {
                        MainManager.Instance.DoSave(nm);
                    }
                }, true, TFMgr.Get("存档"));
            }
            else
            {
                MainManager.Instance.DoSave(nm);
            }
        });
    }

    private void OnClickDel(EventContext context)
    {
        // The delete button sits inside a list item, and the item's data holds the save name set
        // in UpdateSaveFile.
        var item = context.sender.parent;
        string tile = (string)item.data;
        string fileName = GFileUtil.LocateFile(string.Format("/saves/{0}.save", tile));
        Wnd_Message.Show(string.Format(TFMgr.Get("确定要删除存档{0}吗？这将不可逆转。"), tile), 2, (rs) =>
          {
              if (rs == "1")
              {
                  // The row is removed from the list only after the file has been deleted.
                  File.Delete(fileName);
                  UIInfo.m_n2.RemoveChild(item);
              }
          }, true);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        Center();
        // Underscores in the time part keep colons, which the input pattern excludes, out of the
        // default name.
        string saveName = DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss");
        UIInfo.m_input.text = saveName;

        UpdateSaveFile();

        // The flag stops a second pause when the window is shown again while already open.
        if (!pause)
        {
            MainManager.Instance.Pause(true);
            pause = true;
        }
    }

    private void UpdateSaveFile()
    {
        string path = GFileUtil.LocateFile("saves");
        // If there is no saves folder, the method returns before clearing names or the list.
        if (!Directory.Exists(path))
        {
            return;
        }

        names.Clear();

        DirectoryInfo root = new DirectoryInfo(GFileUtil.LocateFile("saves"));
        FileInfo[] Files = root.GetFiles("*.save", SearchOption.AllDirectories);

        List<FileInfo> files = new List<FileInfo>(Files);
        files.Sort((a, b) =>
        {
            // Comparing b to a sorts by last write time in descending order, newest first.
            return b.LastWriteTime.CompareTo(a.LastWriteTime);
        });

        UIInfo.m_n2.RemoveChildrenToPool();
        foreach (var file in files)
        {
            // Drops the five-character ".save" extension, so "slot1.save" becomes "slot1".
            string name = file.Name.Remove(file.Name.Length - 5);
            if (name.StartsWith("AutoSave"))
            {
                continue;
            }

            UI_LoadLable item = UIInfo.m_n2.AddItemFromPool() as UI_LoadLable;
            item.title = name;
            item.data = name;
            item.tooltips = file.LastWriteTime.ToString();
            names.Add(name);

            item.onClick.Add(() => { UIInfo.m_input.text = name; });
            item.m_n113.onClick.Add(OnClickDel);
        }
    }

    protected override void OnHide()
    {
        if (pause)
        {
            MainManager.Instance.Play(0f, true);
            pause = false;
        }
    }
}
