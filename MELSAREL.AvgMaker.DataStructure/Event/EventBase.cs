using System;
using System.Collections.Generic;
using System.Globalization;

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// One event of a story: its code, its place in the list (indent and folding) and its
    /// parameters as text. The event classes keep their fields in Parameter, so the editor can
    /// read Parameter[i] of any event and a copied or stored event keeps all of its fields.
    /// </summary>
    [Serializable]
    public class EventBase
    {
        protected EventBase(EventID code, int parameterCount)
        {
            Code = code;
            Parameter = new string[parameterCount];
            for (int i = 0; i < parameterCount; i++)
            {
                Parameter[i] = "";
            }
        }

        public EventID Code { get; set; }

        public string[] Parameter { get; set; }

        public int Indent { get; set; }

        public int FoldIndent { get; set; }

        public int IsFold { get; set; }

        public int SeniorFold { get; set; }

        /// <summary>
        /// An independent copy: changing the copy's parameters leaves this event unchanged.
        /// </summary>
        public EventBase Clone()
        {
            EventBase copy = (EventBase)MemberwiseClone();
            copy.Parameter = Parameter == null ? null : (string[])Parameter.Clone();
            return copy;
        }

        /// <summary>
        /// The text of the event as the lists show it; events without a text of their own show
        /// their parameters.
        /// </summary>
        public virtual string GetDescription()
        {
            return Parameter == null ? "" : string.Join(",", Parameter);
        }

        /// <summary>
        /// The same event: same code, indent and parameters.
        /// </summary>
        public bool EqualsM(EventBase other)
        {
            if (other == null || other.Code != Code || other.Indent != Indent)
            {
                return false;
            }
            if (Parameter == null || other.Parameter == null)
            {
                return Parameter == other.Parameter;
            }
            if (Parameter.Length != other.Parameter.Length)
            {
                return false;
            }
            for (int i = 0; i < Parameter.Length; i++)
            {
                if (Parameter[i] != other.Parameter[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Parameter[id], or "" when the event has no such parameter.
        /// </summary>
        public string GetParameterContentById(int id)
        {
            if (Parameter == null || id < 0 || id >= Parameter.Length || Parameter[id] == null)
            {
                return "";
            }
            return Parameter[id];
        }

        protected string GetString(int index)
        {
            return GetParameterContentById(index);
        }

        /// <summary>
        /// Older events can have fewer parameters; writing past the end lengthens the array.
        /// </summary>
        protected void SetString(int index, string value)
        {
            if (Parameter == null)
            {
                Parameter = new string[0];
            }
            if (index >= Parameter.Length)
            {
                string[] longer = new string[index + 1];
                Array.Copy(Parameter, longer, Parameter.Length);
                for (int i = Parameter.Length; i < longer.Length; i++)
                {
                    longer[i] = "";
                }
                Parameter = longer;
            }
            Parameter[index] = value ?? "";
        }

        protected int GetInt(int index)
        {
            int value;
            int.TryParse(GetString(index), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            return value;
        }

        protected void SetInt(int index, int value)
        {
            SetString(index, value.ToString(CultureInfo.InvariantCulture));
        }

        protected double GetDouble(int index)
        {
            double value;
            double.TryParse(GetString(index), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        protected void SetDouble(int index, double value)
        {
            SetString(index, value.ToString(CultureInfo.InvariantCulture));
        }

        protected bool GetBool(int index)
        {
            return GetString(index) == "1";
        }

        protected void SetBool(int index, bool value)
        {
            SetString(index, value ? "1" : "0");
        }

        /// <summary>
        /// The parameters from index on, for events whose list of choices fills the rest.
        /// </summary>
        protected List<string> GetList(int index)
        {
            List<string> list = new List<string>();
            for (int i = index; Parameter != null && i < Parameter.Length; i++)
            {
                list.Add(Parameter[i]);
            }
            return list;
        }

        protected void SetList(int index, List<string> list)
        {
            string[] head = new string[index];
            for (int i = 0; i < index; i++)
            {
                head[i] = GetString(i);
            }
            List<string> all = new List<string>(head);
            if (list != null)
            {
                all.AddRange(list);
            }
            Parameter = all.ToArray();
        }
    }
}
