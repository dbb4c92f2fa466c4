/*
 * Assembles streaming dictation text. Each decoded Text goes into the slot matching its sn, a
 * replace result first flags earlier slots in its range, and toString joins the unflagged slots in
 * sn order. discard empties every slot while keeping the array size, so one instance can serve the
 * next session.
 */
using System;
using System.Linq;

namespace s2t_expert.ifly.model
{
    /// <summary>
    /// 按 sn 收集听写结果；"rpl" 结果把 rg[0]..rg[1] 的旧结果标为删除，toString 连起未删除的文字。
    /// </summary>
    public class IFlyDecoder
    {
        private Text[] texts = new Text[10];

        public void decode(Text text)
        {
            if (text.sn >= texts.Length)
            {
                // Grows to at least sn+1. For example, with length 10, sn 25 grows the array to 26
                // and sn 12 grows it to 20.
                Array.Resize(ref texts, Math.Max(texts.Length * 2, text.sn + 1));
            }
            if ("rpl".Equals(text.pgs))
            {
                // The range is inclusive at both ends; for example, rg [2,4] flags slots 2, 3 and
                // 4.
                for (int i = text.rg[0]; i <= text.rg[1]; i++)
                {
                    if (texts[i] != null)
                    {
                        texts[i].deleted = true;
                    }
                }
            }
            // Stored after the flagging, so a result whose own sn lies inside rg replaces the
            // flagged entry and is itself not deleted.
            texts[text.sn] = text;
        }

        public string toString()
        {
            return string.Concat(texts.Where(t => t != null && !t.deleted).Select(t => t.text));
        }

        public void discard()
        {
            Array.Clear(texts, 0, texts.Length);
        }
    }
}
