/*
 * Holds one premium package offer read from JSON: its id, title, description, price, discount, an
 * optional validity window, an optional purchase limit and the garage entities it contains. The
 * JSON constructor fills the fields through FromJsonNode, while the parameterless one keeps the
 * defaults: invalid dates, MaxAmount -1 and an empty item list.
 */
using System.Collections.Generic;
using HarborMaster;
using SimpleJSON;

public class CPremiumPackageData
{
    public int Id;
    public string Title;
    public string Desc;
    public int Price;
    public int Discount;
    /// <summary>
    /// FromJsonNode reads Begin and End from the nested sec value of begin and end, as seconds for
    /// SDateTime.
    /// </summary>
    public SDateTime Begin = SDateTime.Invalid;
    public SDateTime End = SDateTime.Invalid;
    /// <summary>
    /// Stays -1 when the JSON max value is empty or missing.
    /// </summary>
    public int MaxAmount = -1;
    public List<CGarageEntity> Items = new List<CGarageEntity>();

    public CPremiumPackageData()
    {
    }

    public CPremiumPackageData(JSONNode _jsonData)
    {
        FromJsonNode(_jsonData);
    }

    /// <summary>
    /// True only for an end that is set and at most 31536000 seconds (365 days) ahead; an end that
    /// has already passed also counts. For example, an end 400 days away is not time-limited.
    /// </summary>
    public bool IsTimeLimited()
    {
        if (End == SDateTime.Invalid)
            return false;

        if ((End - SDateTime.Now()).SecondsTotal  > 31536000)
            return false;

        return true;
    }

    /// <!--
    /// <package _id="31">
    /// <title>Erweiterung(rcLandMillColl) 1(4x5)</title>
    /// <desc>爲着些抓傷字些進的相分著州他信決收帶通期安音自過業相加服人南求實的勢給題目競國道。留這十場組起與東師而徵和東現的提美學寫任，長現，頭在視基動及一的。器國反間生紙用他去會的表強爲行像成重人。學古品七今建畫因青使心起達開時，生要進人畫一要世主出面，不化多成收。</desc>
    /// <price>40</price>
    /// <discount>10</discount>
    /// <begin></begin>
    /// <end></end>
    /// <max></max>
    /// <items>
    /// <i id="rcLandMillColl" v="1" c="true" lmt="0" />
    /// </items>
    /// </package>
    /// -->
    private void FromJsonNode(JSONNode _jsonData)
    {
        /// <package _id="31">
        Id = _jsonData.GetProp("_id").AsInt;

        /// <begin></begin>
        Begin = new SDateTime(_jsonData.GetProp("begin").GetProp("sec").AsInt);

        /// <end></end>
        End = new SDateTime(_jsonData.GetProp("end").GetProp("sec").AsInt);

        /// <title>Erweiterung(rcLandMillColl) 1(4x5)</title>
        Title = _jsonData.GetProp("title");

        /// <desc>爲着些抓傷字些進的相分著州他信決收帶通期安音自過業相加服人南求實的勢給題目競國道。留這十場組起與東師而徵和東現的提美學寫任，長現，頭在視基動及一的。器國反間生紙用他去會的表強爲行像成重人。學古品七今建畫因青使心起達開時，生要進人畫一要世主出面，不化多成收。</desc>
        Desc = _jsonData.GetProp("desc");

        /// <price>40</price>
        Price = _jsonData.GetProp("price").AsInt;

        /// <discount>10</discount>
        Discount = _jsonData.GetProp("discount").AsInt;

        /// <max></max>
        if (!string.IsNullOrEmpty(_jsonData["max"]))
            MaxAmount = _jsonData["max"].AsInt;

        /// <items>
        /// <i id="rcLandMillColl" v="1" c="true" lmt="0" />
        /// </items>
        if (_jsonData["items"] != null)
        {
            JSONNode _items = _jsonData["items"];

            foreach (var KeyValue in _items.Kvps)
            {
                // Entries keyed dummy are skipped.
                if (KeyValue.Key == "dummy")
                    continue;

                /// <i id="rcLandMillColl" v="1" c="true" lmt="0" />
                JSONNode _item = KeyValue.Value;
                // Sets u to -1 on each item node before deserializing, which also changes the
                // caller's JSON node.
                _item["u"].AsInt = -1;

                // Each remaining entry becomes a CGarageEntity through the serialized wrapper and
                // is added in the order the entries are enumerated.
                CSerializedGarageEntity _serializable = new CSerializedGarageEntity(_item);
                CGarageEntity _entity = new CGarageEntity();
                _entity.DeSerialize(_serializable);
                Items.Add(_entity);
            }
        }
        /// </package>
    }
}
