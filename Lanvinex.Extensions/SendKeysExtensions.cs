/*
 * Turns a Windows Forms Keys value, plus optional Shift, Control and Alt flags, into the text
 * notation SendKeys reads, and can send it. Each Send and SendWait overload builds its string
 * through ToSendKey. Send passes it to SendKeys.Send, which returns without waiting; SendWait uses
 * SendKeys.SendWait, which waits until the keystrokes are processed. ToSendKey merges modifier
 * bits carried inside the Keys value with the flag arguments. It then maps the remaining key code
 * to a letter, digit or braced name and puts + for Shift, ^ for Control and % for Alt in front of
 * it.
 */
using System.Windows.Forms;

namespace Lanvinex.Extensions
{
    public static class SendKeysExtensions
    {
        public static void Send(Keys key)
        {
            var sendKeys = key.ToSendKey();
            SendKeys.Send(sendKeys);
        }

        public static void Send(Keys key, bool shift, bool control, bool alt)
        {
            var sendKeys = key.ToSendKey(shift, control, alt);
            SendKeys.Send(sendKeys);
        }

        public static void SendWait(Keys key)
        {
            var sendKeys = key.ToSendKey();
            SendKeys.SendWait(sendKeys);
        }

        public static void SendWait(Keys key, bool shift, bool control, bool alt)
        {
            var sendKeys = key.ToSendKey(shift, control, alt);
            SendKeys.SendWait(sendKeys);
        }

        /// <summary>
        /// Only modifier bits already inside key become prefixes, so Keys.Control | Keys.C gives
        /// "^c".
        /// </summary>
        public static string ToSendKey(this Keys key)
        {
            return key.ToSendKey(false, false, false);
        }

        public static string ToSendKey(this Keys key, bool shift, bool control, bool alt)
        {
            var keyName = string.Empty;

            // Modifier bits in the Keys value are ORed into the flags, so a flag argument and a
            // bit in key give the same prefix. Masking with KeyCode then strips those bits, so the
            // range checks and the switch see only the base key: Keys.Shift | Keys.Tab leaves
            // shift true and key Tab, giving "+{TAB}".
            shift |= (key & Keys.Shift) == Keys.Shift;
            control |= (key & Keys.Control) == Keys.Control;
            alt |= (key & Keys.Alt) == Keys.Alt;
            key &= Keys.KeyCode;

            // Digit and letter key codes equal their uppercase character codes, so the cast gives
            // the character itself: Keys.A (65) becomes 'A' and is returned as "a".
            if (((int)key).Between((int)Keys.D0, (int)Keys.Z))
            {
                keyName = ((char)key).ToString().ToLower();
            }
            else if (((int)key).Between((int)Keys.NumPad0, (int)Keys.NumPad9))
            {
                keyName = (key - Keys.NumPad0).ToString();
            }
            else
            {
                // Other keys map to SendKeys brace names. A key with no entry gets an empty name,
                // so only its modifier prefixes, if any, are returned.
                switch (key)
                {
                    case Keys.Space: keyName = " "; break;
                    case Keys.Back: keyName = "{BACKSPACE}"; break;
                    case Keys.Pause: keyName = "{BREAK}"; break;
                    case Keys.Capital: keyName = "{CAPSLOCK}"; break;
                    case Keys.Delete: keyName = "{DELETE}"; break;
                    case Keys.Down: keyName = "{DOWN}"; break;
                    case Keys.End: keyName = "{END}"; break;
                    case Keys.Return: keyName = "{ENTER}"; break;
                    case Keys.Escape: keyName = "{ESC}"; break;
                    case Keys.Help: keyName = "{HELP}"; break;
                    case Keys.Home: keyName = "{HOME}"; break;
                    case Keys.Insert: keyName = "{INSERT}"; break;
                    case Keys.Left: keyName = "{LEFT}"; break;
                    case Keys.NumLock: keyName = "{NUMLOCK}"; break;
                    case Keys.Next: keyName = "{PGDN}"; break;
                    case Keys.Prior: keyName = "{PGUP}"; break;
                    case Keys.Snapshot: keyName = "{PRTSC}"; break;
                    case Keys.Right: keyName = "{RIGHT}"; break;
                    case Keys.Scroll: keyName = "{SCROLLLOCK}"; break;
                    case Keys.Tab: keyName = "{TAB}"; break;
                    case Keys.Up: keyName = "{UP}"; break;
                    case Keys.F1: keyName = "{F1}"; break;
                    case Keys.F2: keyName = "{F2}"; break;
                    case Keys.F3: keyName = "{F3}"; break;
                    case Keys.F4: keyName = "{F4}"; break;
                    case Keys.F5: keyName = "{F5}"; break;
                    case Keys.F6: keyName = "{F6}"; break;
                    case Keys.F7: keyName = "{F7}"; break;
                    case Keys.F8: keyName = "{F8}"; break;
                    case Keys.F9: keyName = "{F9}"; break;
                    case Keys.F10: keyName = "{F10}"; break;
                    case Keys.F11: keyName = "{F11}"; break;
                    case Keys.F12: keyName = "{F12}"; break;
                    case Keys.F13: keyName = "{F13}"; break;
                    case Keys.F14: keyName = "{F14}"; break;
                    case Keys.F15: keyName = "{F15}"; break;
                    case Keys.F16: keyName = "{F16}"; break;
                    // A bare modifier key adds no name of its own, only its flag, so Keys.ShiftKey
                    // alone returns "+".
                    case Keys.ShiftKey:
                    case Keys.LShiftKey:
                    case Keys.RShiftKey:
                    case Keys.Shift:
                        keyName = string.Empty;
                        shift = true;
                        break;
                    case Keys.ControlKey:
                    case Keys.LControlKey:
                    case Keys.RControlKey:
                    case Keys.Control:
                        keyName = string.Empty;
                        control = true;
                        break;
                    case Keys.Menu:
                    case Keys.LMenu:
                    case Keys.RMenu:
                    case Keys.Alt:
                        keyName = string.Empty;
                        alt = true;
                        break;
                    default: keyName = string.Empty; break;
                }
            }

            // Prefixes always come in the order +, ^, % before the name: shift and alt with
            // Keys.F5 give "+" + "" + "%" + "{F5}" = "+%{F5}".
            var sendKey = (shift ? "+" : string.Empty)
                        + (control ? "^" : string.Empty)
                        + (alt ? "%" : string.Empty)
                        + keyName;

            return sendKey;
        }
    }
}
