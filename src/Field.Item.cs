using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

public partial class Field : MonoBehaviour {
   
    //アイテムを生成
    private TeamEntry CreateItem(int type = -1)
    {
        if (type == -1)
        {
            type = editUI.GetCurrentItemType();
        }

        Edit.Item item = new Edit.Item(0, 0, 100, 0, null, 0, 0, 100, 1, 0);
        item.ctl = Target.z;
        item.ctm = Target.x;
        // For these types only, Alt places cua at -ctm and Shift at -2*ctm. For example ctm=3
        // gives -3 or -6. Other types keep cua=0.
        if(type == Edit.BelongsCodes.BelongsPudding || type == Edit.BelongsCodes.BelongsDonut || type == Edit.BelongsCodes.BelongsCrepe || type == Edit.BelongsCodes.BelongsCastella || type == Edit.BelongsCodes.BelongsBlossom || type == Edit.BelongsCodes.BelongsCode450)
        {
            if (GetKeyOnlyAlt())
            {
                item.cua = item.ctm * -1;
            }
            else if (GetKeyOnlyShift())
            {
                item.cua = item.ctm * -2;
            }
        }
        item.cui = editUI.ModeEX();
        item.cug = editUI.ModeIgnoreBPM();
        item.cuh = editUI.ModeIgnoreSSpeed();
        item.cub = type;
        item.ctk = ItemType2Belongs(type);
        item.CreatePointCube(itemPrefab);
        item.cvd.Init(sprites.GetSprite(item.cub, item.cue, item.cui), item.cub);
        if (item.cui)
        {
            if (item.cub == Edit.BelongsCodes.BelongsCode410 || item.cub == Edit.BelongsCodes.BelongsCode411)
            {
                item.cvd.SetEx();
            }
        }
        item.SetImageRotateZ();
        item.Scale(currentPointScale);
        GetCurrentItems().Add(item);
        editObjects.Add(item);
        PlaySE(Field.SoundEffect.Insert);
        // History is returned rather than added, so the caller decides whether it joins a batch.
        return item.CreateHistory(EditCommand.Create);
    }

    //ロードした時の生成
    private void LoadCreateItem(Edit.Item item)
    {
        InstantiateItem(item);
        GetItems(item.cub).Add(item);
        editObjects.Add(item);
    }

    //アイテムのタイプを変更
    private void ChangeItem(Edit.Item item)
    {
        // Pudding has no type cycle, so it is left as is; GetChangeType would map it back to
        // Pudding anyway.
        if(item.cub == Edit.BelongsCodes.BelongsPudding)
        {
            return;
        }
        int oldValue = item.cub;
        item.Delete();
        item.cub = GetChangeType(item.cub);
        InstantiateItem(item);
        // The change is stored as a difference of type codes, so undo depends on the code values
        // and not on the cycle order.
        AddHistory(item.CreateHistory(EditCommand.AddType, item.cub - oldValue));
        PlaySE(Field.SoundEffect.Curve);
    }

    //変更時のタイプを取得
    private int GetChangeType(int type)
    {
        // Crepe → Castella → Donut → Crepe and 410 ↔ 411 form closed cycles. Every other type
        // falls through to Pudding.
        if(type == Edit.BelongsCodes.BelongsCrepe) { return Edit.BelongsCodes.BelongsCastella; }
        if(type == Edit.BelongsCodes.BelongsCastella) { return Edit.BelongsCodes.BelongsDonut; }
        if(type == Edit.BelongsCodes.BelongsDonut) { return Edit.BelongsCodes.BelongsCrepe; }

        if(type == Edit.BelongsCodes.BelongsCode410) { return Edit.BelongsCodes.BelongsCode411; }
        if(type == Edit.BelongsCodes.BelongsCode411) { return Edit.BelongsCodes.BelongsCode410; }
        return Edit.BelongsCodes.BelongsPudding;
    }

    //アイテムの分裂
    public void GrowUpItems()
    {
        if (!itemSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Item", EditLog.ActionKind.GROW);
            PlaySE(Field.SoundEffect.Failed);
            return;
        }
        List<TeamEntry> histories = new List<TeamEntry>();
        int count = 0;
        // The list is snapshotted with ToList because GrowUpItem adds items to the lists being
        // queried. Only items with ctz > 0 are expanded, and count includes parents whose cuj is 0
        // even though they spawn nothing.
        foreach (var item in GetCurrentItems().Where(i => i.ctz > 0).ToList())
        {
            histories.AddRange(GrowUpItem(item));
            count++;
        }
        
        AddHistories(histories);
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Item", count, EditLog.ActionKind.GROW);
        PlaySE(Field.SoundEffect.Success);
    }

    /// <summary>
    /// ノートの分裂
    /// </summary>
    /// <param name="parent">ノーツ</param>
    public List<TeamEntry> GrowUpItem(Edit.Item parent)
    {
        List<TeamEntry> temp = new List<TeamEntry>();
        if (parent == null) { return temp; }
        // With no children pending, nothing changes and no history is written.
        if (parent.cuj < 1) { return temp; }
        List<Edit.Item> tempItems = new List<Edit.Item>();
        for (int n = 1; n <= parent.cuj; n++)
        {
            // Child n of cuj lands on an eased curve from the parent's position to parent plus
            // cuk*cuj on z; t runs n/cuj, so child cuj sits exactly at the end. With ctl=0,
            // cuk=100, cuj=4 and linear easing, the children fall at z 100, 200, 300, 400.
            int z = Mathf.RoundToInt(CurveEasing.GetEasingPosition(parent.cup, parent.ctl, parent.ctl + parent.cuk * parent.cuj, n / (float)parent.cuj));
            int x = Mathf.RoundToInt(CurveEasing.GetEasingPosition(parent.cuq, parent.ctm, parent.ctm + parent.cul * parent.cuj, n / (float)parent.cuj));
            Edit.Item child = new Edit.Item(z,
                                             x,
                                             parent.ctz + parent.cum * n,
                                             parent.cua + parent.cun * n,
                                             null,
                                             parent.cub,
                                             parent.cuf,
                                             parent.cuc + parent.cuo * n,
                                             parent.cue,
                                             parent.ctk);
            if (parent.cvf.Any())
            {
                foreach(var e in parent.cvf)
                {
                    child.cvf.Add(new Edit.Item.ExtraParam(e.ParamType, e.Begin, e.Duration, e.Ease));
                }
            }

            if (parent.cur > 0)
            {
                int y = 1;
                // The Companions collection sets how many times this runs, and y counts 1, 2, …
                // along it. The loop variable is never read, so the count comes from Companions
                // while the spacing divides by cur.
                foreach (Edit.Item _ in parent.Companions)
                {
                    // Grandchildren are spaced from this child's z/x, not the parent's, using the
                    // grandchild step cus/cut over cur steps, with t = y/cur.
                    int gz = Mathf.RoundToInt(CurveEasing.GetEasingPosition(parent.cux, z, z + parent.cus * parent.cur, y / (float)parent.cur));
                    int gx = Mathf.RoundToInt(CurveEasing.GetEasingPosition(parent.cuy, x, x + parent.cut * parent.cur, y / (float)parent.cur));
                    Edit.Item gchild = new Edit.Item(gz,
                                                     gx,
                                                     parent.ctz + parent.cum * n + parent.cuu * y,
                                                     parent.cua + parent.cun * n + parent.cuv * y,
                                                     null,
                                                     parent.cub,
                                                     parent.cuf,
                                                     parent.cuc + parent.cuo * n + parent.cuw * y,
                                                     parent.cue,
                                                     parent.ctk);
                    if (parent.cvf.Any())
                    {
                        foreach (var e in parent.cvf)
                        {
                            gchild.cvf.Add(new Edit.Item.ExtraParam(e.ParamType, e.Begin, e.Duration, e.Ease));
                        }
                    }
                    tempItems.Add(gchild);
                    y++;
                }
            }
            tempItems.Add(child);
        }
        // The undo entries carry negated deltas, so replaying them brings back cuj, cur and each
        // step value before they are zeroed below.
        temp.Add(parent.CreateHistory(EditCommand.AddChildren, -parent.cuj));

        if (parent.cur > 0)
        {
            temp.Add(parent.CreateHistory(EditCommand.AddGrandChildren, -parent.cur));
            int i = 1;
            // This row of grandchildren hangs off the parent itself, at n = 0, so the parent gets
            // the same spread its children get.
            foreach (Edit.Item _ in parent.Companions)
            {
                int pz = Mathf.RoundToInt(CurveEasing.GetEasingPosition(parent.cux, parent.ctl, parent.ctl + parent.cus * parent.cur, i / (float)parent.cur));
                int px = Mathf.RoundToInt(CurveEasing.GetEasingPosition(parent.cuy, parent.ctm, parent.ctm + parent.cut * parent.cur, i / (float)parent.cur));
                Edit.Item pchild = new Edit.Item(pz,
                                                 px,
                                                 parent.ctz + parent.cuu * i,
                                                 parent.cua + parent.cuv * i,
                                                 null,
                                                 parent.cub,
                                                 parent.cuf,
                                                 parent.cuc + parent.cuw * i,
                                                 parent.cue,
                                                 parent.ctk);
                if (parent.cvf.Any())
                {
                    foreach (var e in parent.cvf)
                    {
                        pchild.cvf.Add(new Edit.Item.ExtraParam(e.ParamType, e.Begin, e.Duration, e.Ease));
                    }
                }
                tempItems.Add(pchild);
                i++;
            }
        }
        // Each step field is logged and then cleared only when nonzero. This keeps the history
        // free of no-op entries, and it must happen before the reset so the logged value is the
        // real one.
        if (parent.cuk != 0) { temp.Add(parent.CreateHistory(EditCommand.AddChildZ, -parent.cuk)); parent.cuk = 0; }
        if (parent.cul != 0) { temp.Add(parent.CreateHistory(EditCommand.AddChildX, -parent.cul)); parent.cul = 0; }
        if (parent.cun != 0) { temp.Add(parent.CreateHistory(EditCommand.AddChildUpperX, -parent.cun)); parent.cun = 0; }
        if (parent.cum != 0) { temp.Add(parent.CreateHistory(EditCommand.AddChildSpeed, -parent.cum)); parent.cum = 0; }
        if (parent.cuo != 0) { temp.Add(parent.CreateHistory(EditCommand.AddChildSize, -parent.cuo)); parent.cuo = 0; }
        if (parent.cup != 0) { temp.Add(parent.CreateHistory(EditCommand.AddChildEaseZ, -parent.cup)); parent.cup = 0; }
        if (parent.cuq != 0) { temp.Add(parent.CreateHistory(EditCommand.AddChildEaseX, -parent.cuq)); parent.cuq = 0; }
        if (parent.cus != 0) { temp.Add(parent.CreateHistory(EditCommand.AddGrandChildZ, -parent.cus)); parent.cus = 0; }
        if (parent.cut != 0) { temp.Add(parent.CreateHistory(EditCommand.AddGrandChildX, -parent.cut)); parent.cut = 0; }
        if (parent.cuv != 0) { temp.Add(parent.CreateHistory(EditCommand.AddGrandChildUpperX, -parent.cuv)); parent.cuv = 0; }
        if (parent.cuu != 0) { temp.Add(parent.CreateHistory(EditCommand.AddGrandChildSpeed, -parent.cuu)); parent.cuu = 0; }
        if (parent.cuw != 0) { temp.Add(parent.CreateHistory(EditCommand.AddGrandChildSize, -parent.cuw)); parent.cuw = 0; }
        if (parent.cux != 0) { temp.Add(parent.CreateHistory(EditCommand.AddGrandChildEaseZ, -parent.cux)); parent.cux = 0; }
        if (parent.cuy != 0) { temp.Add(parent.CreateHistory(EditCommand.AddGrandChildEaseX, -parent.cuy)); parent.cuy = 0; }
        // Counts are zeroed after all spawns are built because the loops above read cuj and cur.
        // Resetting them first would produce nothing.
        parent.cuj = 0;
        parent.cur = 0;
        // The preview children are removed and the parent is rebuilt so its visual no longer shows
        // pending spawns. The real items are then created from tempItems.
        parent.DeleteChildren();
        parent.Children.Clear();
        parent.Companions.Clear();
        InstantiateItem(parent);
        //生成の回数
        foreach (var item in tempItems)
        {
            LoadCreateItem(item);
            temp.Add(item.CreateHistory(EditCommand.Create));
        }
        return temp;
    }

    //アイテムの選択
    private void SelectItem(Edit.Item item)
    {
        itemSelecting = true;
        item.Select();
        PlaySE(Field.SoundEffect.Select);
    }

    private void SelectItems(List<Edit.Item> items)
    {
        itemSelecting = true;
        foreach(var item in items)
        {
            item.Select();
        }
        PlaySE(Field.SoundEffect.Select);
    }

    private void SelectAllItems()
    {
        var items = GetCurrentItems();
        // No sound is played and itemSelecting is not set here.
        if (items.Any(x => x.cuz == false))
        {
            foreach(var item in items.Where(x => x.cuz == false))
            {
                item.Select();
            }
        }
    }

    //アイテムの選択解除
    private void UnSelectItem(Edit.Item item)
    {
        item.UnSelect();

        // The flag is cleared only when no item in any list is still selected.
        if (AllItems().Count(i => i.cuz) == 0)
        {
            itemSelecting = false;
        }
        PlaySE(Field.SoundEffect.UnSelect);
    }

    //アイテムの選択を全て解除
    public void UnSelectItems()
    {
        foreach (var item in AllItems().Where(i => i.cuz))
        {
            item.UnSelect();
        }
        itemSelecting = false;
        PlaySE(Field.SoundEffect.UnSelect);
    }

    //アイテムの移動
    private void MoveItems(string arrow)
    {
        if (!itemSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Item", EditLog.ActionKind.MOVE);
            PlaySE(Field.SoundEffect.Failed);
            return;
        }
        List<TeamEntry> histories = new List<TeamEntry>();
        // Only the current mode's items move, although the selection flag is global. Each item's
        // history entry is recorded before its move, with the same signed grid step.
        foreach (var item in GetCurrentItems().Where(i => i.cuz))
        {
            switch (arrow)
            {
                case "UP":
                    histories.Add(item.CreateHistory(EditCommand.AddZ, Target.gridZ));
                    item.AddZ(Target.gridZ);
                    break;

                case "DOWN":
                    histories.Add(item.CreateHistory(EditCommand.AddZ, Target.gridZ * -1));
                    item.AddZ(Target.gridZ * -1);
                    break;

                case "LEFT":
                    histories.Add(item.CreateHistory(EditCommand.AddX, Target.gridX * -1));
                    item.AddX(Target.gridX * -1);
                    break;

                case "RIGHT":
                    histories.Add(item.CreateHistory(EditCommand.AddX, Target.gridX));
                    item.AddX(Target.gridX);
                    break;
            }
        }

        AddHistories(histories);
        PlaySE(Field.SoundEffect.Move);
    }

    //アイテムのコピー
    private void CopyItems()
    {
        if (!itemSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Item", EditLog.ActionKind.COPY);
            PlaySE(Field.SoundEffect.Failed);
            return;
        }
        clipboardItems.Clear();
        foreach (Edit.Item item in GetCurrentItems().Where(i => i.cuz))
        {
            // The clipboard copy gets ctk 0. PasteItems recomputes ctk from cub.
            Edit.Item newItem = new Edit.Item(item.ctl, item.ctm, item.ctz, item.cua, null, item.cub, item.cuf, item.cuc, item.cue, 0);
            newItem.ctn = item.ctn;
            newItem.ctx = item.ctx;
            newItem.cug = item.cug;
            newItem.cui = item.cui;

            newItem.cuj = item.cuj;
            newItem.cuk = item.cuk;
            newItem.cul = item.cul;
            newItem.cun = item.cun;
            newItem.cum = item.cum;
            newItem.cuo = item.cuo;
            newItem.cup = item.cup;
            newItem.cuq = item.cuq;

            newItem.cur = item.cur;
            newItem.cus = item.cus;
            newItem.cut = item.cut;
            newItem.cuv = item.cuv;
            newItem.cuu = item.cuu;
            newItem.cuw = item.cuw;
            newItem.cux = item.cux;
            newItem.cuy = item.cuy;

            // The clipboard gets fresh ExtraParam instances, so later edits to the source do not
            // reach it.
            if (item.cvf.Count() > 0)
            {
                foreach (var point in item.cvf)
                {
                    newItem.cvf.Add(new Edit.Item.ExtraParam(point.ParamType, point.Value, point.Begin, point.Duration));
                }
            }
            clipboardItems.Add(newItem);
        }
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Item", clipboardItems.Count(), EditLog.ActionKind.COPY);
        PlaySE(Field.SoundEffect.Copy);
    }

    //アイテムの貼り付
    private void PasteItems(int z, int x, bool mirror)
    {
        if (clipboardItems.Count == 0)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONCOPY, "Item");
            PlaySE(Field.SoundEffect.Failed);
            return;
        }
        List<TeamEntry> histories = new List<TeamEntry>();
        List<Edit.Item> copiedItemsTemp = new List<Edit.Item>();
        if (itemModeCtrl.ModeFree())
        {
            copiedItemsTemp = clipboardItems;
        }
        else if (editUI.ModePudding())
        {
            // In Pudding mode, only items whose ctk lies in the Pudding..Clover code range are
            // pasted. This relies on those codes being contiguous.
            copiedItemsTemp = clipboardItems.Where(i => i.ctk >= Edit.BelongsCodes.BelongsPudding && i.ctk <= Edit.BelongsCodes.BelongsClover).ToList();
        }
        else if (editUI.ModeFlick())
        {
            copiedItemsTemp = clipboardItems.Where(i => i.ctk == Edit.BelongsCodes.BelongsCode410 || i.ctk == Edit.BelongsCodes.BelongsCode411).ToList();
        }
        else if (editUI.ModeTapioca())
        {
            copiedItemsTemp = clipboardItems.Where(i => i.ctk == Edit.BelongsCodes.BelongsCode450).ToList();
        }

        if (copiedItemsTemp.Count == 0)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONCOPY, "Item");
            PlaySE(Field.SoundEffect.Failed);
            return;
        }

        List<Edit.Item> tempItems = new List<Edit.Item>();
        // The offset uses the earliest z of the whole clipboard, even items the mode filter
        // dropped, so relative timing is kept. For example, clipboard z 500 and 700 pasted at
        // z=1000 land at 1000 and 1200.
        int firstZ = clipboardItems.Min(i => i.ctl);
        foreach (Edit.Item copyItem in copiedItemsTemp)
        {
            var newItem = new Edit.Item(z + copyItem.ctl - firstZ,
                                        mirror? copyItem.ctm * -1: copyItem.ctm,
                                        copyItem.ctz,
                                        mirror ? copyItem.cua * -1 : copyItem.cua,
                                        null,
                                        copyItem.cub,
                                        copyItem.cuf,
                                        copyItem.cuc,
                                        copyItem.cue, 0);

            newItem.cvj = false;
            newItem.ctn = copyItem.ctn;
            newItem.ctx = copyItem.ctx;
            newItem.cug = copyItem.cug;
            newItem.cui = copyItem.cui;

            newItem.cuj = copyItem.cuj;
            newItem.cuk = copyItem.cuk;
            newItem.cul = mirror ? copyItem.cul * -1 : copyItem.cul;
            newItem.cun = mirror ? copyItem.cun * -1 : copyItem.cun;
            newItem.cum = copyItem.cum;
            newItem.cuo = copyItem.cuo;
            newItem.cup = copyItem.cup;
            newItem.cuq = copyItem.cuq;

            newItem.cur = copyItem.cur;
            newItem.cus = copyItem.cus;
            newItem.cut = mirror ? copyItem.cut * -1 : copyItem.cut;
            newItem.cuv = mirror ? copyItem.cuv * -1 : copyItem.cuv;
            newItem.cuu = copyItem.cuu;
            newItem.cuw = copyItem.cuw;
            newItem.cux = copyItem.cux;
            newItem.cuy = copyItem.cuy;

            if (copyItem.cvf.Count() > 0)
            {
                foreach (var point in copyItem.cvf)
                {
                    newItem.cvf.Add(new Edit.Item.ExtraParam(point.ParamType, point.Value, point.Begin, point.Duration));
                }
            }

            // A single pasted item snaps to the cursor's x. Several items keep their own x so
            // their layout is preserved.
            if (copiedItemsTemp.Count == 1)
            {
                newItem.ctm = mirror ? x * -1 : x;
            }

            newItem.ctk = ItemType2Belongs(newItem.cub);
            CreateItem(newItem, copyItem.cub);
            tempItems.Add(newItem);
            histories.Add(newItem.CreateHistory(EditCommand.Create));
        }
        AddHistories(histories);

        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Item", tempItems.Count(), EditLog.ActionKind.PASTE);
        PlaySE(Field.SoundEffect.Paste);
        // Clearing the selection first leaves only the freshly pasted items selected.
        UnSelectItems();
        SelectItems(tempItems);
    }

    //アイテムの削除
    private void DeleteItems()
    {
        if (!itemSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Item", EditLog.ActionKind.DELETE);
            PlaySE(Field.SoundEffect.Failed);
            return;
        }
        List<TeamEntry> histories = new List<TeamEntry>();
        int count = 0;
        // Deletion covers selected items in every list, not only the current mode, and is
        // snapshotted because Delete removes from those lists.
        foreach (Edit.Item item in AllItems().Where(i => i.cuz).ToList())
        {
            histories.Add(item.CreateHistory(EditCommand.Delete));
            item.Delete(GetItems(item.cub));
            editObjects.Remove(item);
            count++;
        }

        itemSelecting = false;
        AddHistories(histories);

        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Item", count, EditLog.ActionKind.DELETE);
        PlaySE(Field.SoundEffect.Delete);
    }

    //アイテムのカット
    private void CutItems()
    {
        if (!itemSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Item", "カット");
            PlaySE(Field.SoundEffect.Failed);
            return;
        }

        clipboardItems.Clear();
        // The cut items themselves go to the clipboard, not copies, and no undo history is
        // recorded for a cut.
        var selected = GetCurrentItems().Where(i => i.cuz).ToList();
        foreach (Edit.Item item in selected)
        {
            clipboardItems.Add(item);
            item.Delete(GetItems(item.cub));
            editObjects.Remove(item);
        }

        itemSelecting = false;
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Item", clipboardItems.Count(), "カット");
        PlaySE(Field.SoundEffect.Copy);
    }

    //アイテムを反転する
    private void MirrorItems(int x)
    {
        if (!itemSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Item", EditLog.ActionKind.MIRROR);
            PlaySE(Field.SoundEffect.Failed);
            return;
        }

        List<TeamEntry> histories = new List<TeamEntry>();

        int count = 0;
        foreach (Edit.Item item in GetCurrentItems().Where(i => i.cuz))
        {
            int oldValue = item.ctm;
            int oldType = item.cub;
            // 410/411 swap type when mirrored, and the item is reselected because rebuilding it
            // drops the selection. The type entry is logged before the x entry.
            if (item.cub == Edit.BelongsCodes.BelongsCode410 || item.cub == Edit.BelongsCodes.BelongsCode411)
            {
                item.Delete();
                item.cub = GetChangeType(item.cub);
                InstantiateItem(item);
                item.Select();
                histories.Add(item.CreateHistory(EditCommand.AddType, item.cub - oldType));
                
            }
            item.Mirror(x);
            // The x history stores the actual shift, new ctm minus old ctm, whatever Mirror does
            // with x.
            histories.Add(item.CreateHistory(EditCommand.AddX, item.ctm - oldValue));

            // Children and easing previews are refreshed after the parent moves, so they follow
            // the new position.
            item.PositionChildren(x);
            ItemEasingUpdate(item);
            count++;
        }
        AddHistories(histories);
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Item", count, EditLog.ActionKind.MIRROR);
        PlaySE(Field.SoundEffect.Mirror);
    }

    //アイテムのリストを取得
    private List<Edit.Item> GetItems(int type)
    {
        if (type == Edit.BelongsCodes.BelongsDonut) { return SpeedItems; }
        if (type == Edit.BelongsCodes.BelongsCrepe) { return SpeedItems; }
        if (type == Edit.BelongsCodes.BelongsCastella) { return SpeedItems; }
        if (type == Edit.BelongsCodes.BelongsBlossom) { return SpeedItems; }

        if (type == Edit.BelongsCodes.BelongsCode410) { return BonusItems; }
        if (type == Edit.BelongsCodes.BelongsCode411) { return BonusItems; }

        if (type == Edit.BelongsCodes.BelongsPudding) { return NormalItems; }
        if (type == Edit.BelongsCodes.BelongsTriangle) { return NormalItems; }
        if (type == Edit.BelongsCodes.BelongsSquare) { return NormalItems; }
        if (type == Edit.BelongsCodes.BelongsStar) { return NormalItems; }
        if (type == Edit.BelongsCodes.BelongsSpade) { return NormalItems; }
        if (type == Edit.BelongsCodes.BelongsHeart) { return NormalItems; }
        if (type == Edit.BelongsCodes.BelongsDia) { return NormalItems; }
        if (type == Edit.BelongsCodes.BelongsClover) { return NormalItems; }

        return new List<Edit.Item>();
    }

    //全てのアイテムリストを取得
    private List<Edit.Item> AllItems()
    {
        // This builds a new list each call. Removing from it does not touch the real lists.
        return NormalItems.Concat(BonusItems).Concat(SpeedItems).ToList();
    }

    //アイテムが属するリストを取得
    private List<Edit.Item> GetItemList(Edit.Item item)
    {
        if(item.ctk >= Edit.BelongsCodes.BelongsPudding && item.ctk <= Edit.BelongsCodes.BelongsClover) { return NormalItems; }
        if(item.ctk == Edit.BelongsCodes.BelongsDonut || item.ctk == Edit.BelongsCodes.BelongsCrepe || item.ctk == Edit.BelongsCodes.BelongsCastella || item.ctk == Edit.BelongsCodes.BelongsBlossom) { return SpeedItems; }
        if(item.ctk == Edit.BelongsCodes.BelongsCode410 || item.ctk == Edit.BelongsCodes.BelongsCode411) { return BonusItems; }
        return new List<Edit.Item>();
    }

    //モードによって分別して取得
    private List<Edit.Item> GetCurrentItems()
    {
        // Free item mode returns a fresh concatenation, so Add on the result does not persist. The
        // other modes return the live lists.
        if (editUI.ModeItem()&& itemModeCtrl.ModeFree())
        {
            return NormalItems.Concat(BonusItems).Concat(SpeedItems).ToList() ;
        }
        else if (editUI.ModeTapioca())
        {
            return SpeedItems;
        }
        else if (editUI.ModePudding())
        {
            return NormalItems;
        }
        else if (editUI.ModeFlick())
        {
            return BonusItems;
        }
        return new List<Edit.Item>();
    }

    public void DistinctTapiocas()
    {
        List<Edit.Item> removeList = new List<Edit.Item>();
        Debug.Log("Before tapiocas: " + SpeedItems.Count);
        foreach (Edit.Item item in SpeedItems)
        {
            // Every item that shares z and x with another is marked, which includes the first of
            // each group. The count check is quadratic in the list size.
            if (SpeedItems.Count(i => i.ctl == item.ctl && i.ctm == item.ctm) > 1 && !removeList.Contains(item))
            {
                removeList.Add(item);
            }
        }

        // Removal happens after the scan, because deleting inside the foreach would change
        // SpeedItems while it is being enumerated.
        foreach(var item in removeList)
        {
            item.Delete(SpeedItems);
        }
        Debug.Log("After tapiocas: " + SpeedItems.Count);
    }

}
