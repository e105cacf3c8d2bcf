/*
 * Turns WPF key events into the integer key codes that the meeting scene passes to the 3D engine.
 * Letter keys are computed directly from the Key value, Caps Lock and Shift. Every other key is
 * looked up in two tables that the static constructor reads from KeyMap.txt in the application
 * base directory, before the first call to ChangeKeyCode. A key found in neither table maps to 0.
 */
using MeetingBar.Views;
using MeetingBar.Universals;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.IO;

namespace MeetingBar.MeetingScenes
{
    public class KeyCodeUtility
    {
        #region 映射常量

        /// <summary>
        /// Keyed by the integer value of a WPF Key. It is used when Shift is not held, and also
        /// when Shift is held but the key has no Shift entry.
        /// </summary>
        public static Dictionary<int, int> NormalKeyMapDic { get; set; } = new Dictionary<int, int>();

        /// <summary>
        /// Filled from KeyMap lines whose third column is not empty; ChangeKeyCode consults it
        /// first while Shift is held.
        /// </summary>
        public static Dictionary<int, int> ShiftKeyMapDic { get; set; } = new Dictionary<int, int>();

        #endregion

        /// <summary>
        /// 静态构造函数 用于初始化按钮
        /// </summary>
        static KeyCodeUtility()
        {
            string KeyMapPath= System.IO.Path.Combine(Utility.BaseDir, @"KeyMap.txt");

            // When the file is missing, both tables stay empty and only a message is shown.
            if (File.Exists(KeyMapPath))
            {
                // Fresh tables replace the initial ones before reading, so a failed read leaves
                // only the entries parsed before the failure.
                NormalKeyMapDic = new Dictionary<int, int>();
                ShiftKeyMapDic = new Dictionary<int, int>();

                try
                {
                    using (FileStream fs = new FileStream(KeyMapPath, FileMode.Open, FileAccess.Read))
                    {
                        using (StreamReader sr = new StreamReader(fs))
                        {
                            // The first line is read and discarded, so it is never treated as a
                            // mapping.
                            string str = sr.ReadLine();
                            while ((str = sr.ReadLine()) != null)
                            {
                                // Each line holds the source code, the target code and a Shift
                                // marker, separated by tabs; lines with any other number of fields
                                // are skipped.
                                string[] strArr = str.Split('\t');
                                if (strArr.Length == 3)
                                {
                                    // A non-numeric field makes int.Parse throw, which stops
                                    // reading at that line and shows the error box; entries added
                                    // before that line stay.
                                    int sourceCode = int.Parse(strArr[0]);
                                    int targetCode = int.Parse(strArr[1]);
                                    if (String.IsNullOrEmpty(strArr[2]))
                                    {
                                        // When a source code repeats in the same table, the first
                                        // line wins and later ones are ignored.
                                        if (NormalKeyMapDic.ContainsKey(sourceCode))
                                        {
                                            continue;
                                        }
                                        NormalKeyMapDic.Add(sourceCode, targetCode);
                                    }
                                    else
                                    {
                                        if (ShiftKeyMapDic.ContainsKey(sourceCode))
                                        {
                                            continue;
                                        }
                                        ShiftKeyMapDic.Add(sourceCode, targetCode);
                                    }

                                }
                            }
                        }
                    }

                   
                }
                catch
                {
                    InfoBox.Show("KeyCode Ex", "", MessageBoxButton.OK);
                }
              }
            else
            {
                InfoBox.Show("丢失KeyMap，无法操作会议室功能。", "", MessageBoxButton.OK);
            }
               
        }

        public static int ChangeKeyCode(Key key, ModifierKeys modifiers, bool isCapsLockOn)
        {
            // Key.A to Key.Z are contiguous in WPF's Key enum, so this range test covers exactly
            // the letter keys, and the tables are never consulted for them.
            if ((int)key >= (int)Key.A && (int)key <= (int)Key.Z)
            {
                // Caps Lock and Shift cancel each other out: either one alone selects the +21
                // offset, and both or neither select +53. Key.A is 44, so with Caps Lock off and
                // no Shift it gives 44 + 53 = 97, and with Shift alone it gives 44 + 21 = 65.
                if (isCapsLockOn)//大写锁开启
                {
                    #region
                    if ((modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)//shift按下 -> 小写
                    {
                        return (int)key + 53;
                    }
                    else//小写
                    {
                        return (int)key + 21;
                    }
                    #endregion
                }
                else//大写锁关闭
                {
                    #region
                    if ((modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)//shift按下 -> 大写
                    {
                        return (int)key + 21;
                    }
                    else//小写
                    {
                        return (int)key + 53;
                    }
                    #endregion
                }
            }

            // When Shift is held but the key has no Shift entry, the lookup falls through to the
            // normal table and returns the unshifted code.
            if ((modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (ShiftKeyMapDic.ContainsKey((int)key))
                {
                    return ShiftKeyMapDic[(int)key];
                }
            }

            if (NormalKeyMapDic.ContainsKey((int)key))
            {
                return NormalKeyMapDic[(int)key];
            }
            // 0 is also returned for every non-letter key when KeyMap.txt was missing or
            // unreadable, because the tables are then empty or partial.
            return 0;
        }
    }
}
