/*
 * Creates, reshapes, selects, moves, copies, pastes, mirrors and deletes the field's items, which
 * are kept in three lists: NormalItems, SpeedItems and BonusItems. GetItems picks a list by type,
 * GetItemList picks one by belongs, and GetCurrentItems picks the list or lists that the current
 * edit mode works on. Most edits build TeamEntry history objects and pass them to AddHistory or
 * AddHistories. The shared itemSelecting flag, set by the select methods, decides whether move,
 * grow, copy, delete, cut and mirror may run. User-facing actions report their result through
 * PrintLog and PlaySE.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

public partial class Field : MonoBehaviour {
   
    //アイテムを生成
    private TeamEntry CreateItem(int type = -1)
    {
        // -1 is the default and means the type currently chosen in the edit UI is used; any other
        // value is taken as the type to create.
        if (type == -1)
        {
            type = editUI.GetCurrentItemType();
        }

        // The constructor order is z, x, speed, upperX, a null slot, type, horming, size, level,
        // belongs, so the item starts with speed 100, size 100, level 1 and zero elsewhere. Its z
        // and x are then taken from the target cursor.
        Edit.Item item = new Edit.Item(0, 0, 100, 0, null, 0, 0, 100, 1, 0);
        item.z = Target.z;
        item.x = Target.x;
        // For these six types a modifier key sets upperX from x: with only Alt held, x = 40 gives
        // upperX -40, and with only Shift held it gives -80. With no modifier held, upperX stays
        // 0.
        if(type == Edit.BelongsCodes.BelongsPudding || type == Edit.BelongsCodes.BelongsDonut || type == Edit.BelongsCodes.BelongsCrepe || type == Edit.BelongsCodes.BelongsCastella || type == Edit.BelongsCodes.BelongsBlossom || type == Edit.BelongsCodes.BelongsCode450)
        {
            if (GetKeyOnlyAlt())
            {
                item.upperX = item.x * -1;
            }
            else if (GetKeyOnlyShift())
            {
                item.upperX = item.x * -2;
            }
        }
        // These three flags are copied from the UI into the item when it is created.
        item.ex = editUI.ModeEX();
        item.ignoreBpm = editUI.ModeIgnoreBPM();
        item.ignoreSSpeed = editUI.ModeIgnoreSSpeed();
        item.type = type;
        // belongs is derived from type here, and GetItemList later chooses the item's list from
        // it, while GetItems chooses by type.
        item.belongs = ItemType2Belongs(type);
        // The cube has to exist before CubeView is used to set the sprite.
        item.CreatePointCube(itemPrefab);
        item.CubeView.Init(sprites.GetSprite(item.type, item.level, item.ex), item.type);
        // Only the 410 and 411 types get the extra EX look on their view; for any other type, ex
        // only changes the sprite lookup.
        if (item.ex)
        {
            if (item.type == Edit.BelongsCodes.BelongsCode410 || item.type == Edit.BelongsCodes.BelongsCode411)
            {
                item.CubeView.SetEx();
            }
        }
        // Rotation and scale are set after the sprite, so the new item matches the current point
        // scale.
        item.SetImageRotateZ();
        item.Scale(currentPointScale);
        // The item is registered both in an item list and in editObjects, and the delete and cut
        // paths remove it from both.
        GetCurrentItems().Add(item);
        editObjects.Add(item);
        PlaySE(Field.SoundEffect.Insert);
        // The Create history entry is returned instead of being added here, so the caller decides
        // when it is recorded.
        return item.CreateHistory(EditCommand.Create);
    }

    //ロードした時の生成
    private void LoadCreateItem(Edit.Item item)
    {
        // Used for items that already hold all their data, such as loaded ones or those built by
        // GrowUpItem. Unlike CreateItem, it plays no sound, records no history and files the item
        // by type through GetItems.
        InstantiateItem(item);
        GetItems(item.type).Add(item);
        editObjects.Add(item);
    }

    //アイテムのタイプを変更
    private void ChangeItem(Edit.Item item)
    {
        // Pudding items keep their type. For every other type, GetChangeType gives the next type
        // in its cycle.
        if(item.type == Edit.BelongsCodes.BelongsPudding)
        {
            return;
        }
        int oldValue = item.type;
        // The old view is removed while the old type is still set, and InstantiateItem then builds
        // a view for the new type.
        item.Delete();
        item.type = GetChangeType(item.type);
        InstantiateItem(item);
        // The history holds the change as the new type code minus the old one, not the new type
        // itself.
        AddHistory(item.CreateHistory(EditCommand.AddType, item.type - oldValue));
        PlaySE(Field.SoundEffect.Curve);
    }

    //変更時のタイプを取得
    private int GetChangeType(int type)
    {
        // Crepe, Castella and Donut form a three-step cycle, 410 and 411 swap with each other, and
        // any other type maps to Pudding.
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
        // The flag is checked here instead of scanning the lists for selected items.
        if (!itemSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Item", EditLog.ActionKind.GROW);
            PlaySE(Field.SoundEffect.Failed);
            return;
        }
        // History entries from every parent are gathered and added in one AddHistories call after
        // the loop.
        List<TeamEntry> histories = new List<TeamEntry>();
        int count = 0;
        // The list is snapshotted with ToList because GrowUpItem adds items to the lists being
        // queried. Only selected items with speed > 0 are expanded, and count includes parents
        // whose children count is 0 even though they spawn nothing.
        foreach (var item in GetCurrentItems().Where(i => i.IsSelected && i.speed > 0).ToList())
        {
            histories.AddRange(GrowUpItem(item));
            count++;
        }
        
        AddHistories(histories);
        // count is the number of parents processed, not the number of new items.
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Item", count, EditLog.ActionKind.GROW);
        PlaySE(Field.SoundEffect.Success);
    }

    /// <summary>
    /// ノートの分裂
    /// </summary>
    /// <param name="parent">ノーツ</param>
    public List<TeamEntry> GrowUpItem(Edit.Item parent)
    {
        // Returns the history entries of the split. The list is empty, and nothing is changed,
        // when parent is null or its children count is below 1.
        List<TeamEntry> temp = new List<TeamEntry>();
        if (parent == null) { return temp; }
        if (parent.children < 1) { return temp; }
        List<Edit.Item> tempItems = new List<Edit.Item>();
        // Children n = 1..children are placed along an eased path from the parent's position to
        // the parent's position plus step times count. For example, z = 1000, childZ = 100 and
        // children = 4 give an end of 1400 and fractions 0.25, 0.5, 0.75 and 1, so a straight ease
        // puts them near 1100, 1200, 1300 and 1400. The last child lands on the end, and none
        // lands on the parent.
        for (int n = 1; n <= parent.children; n++)
        {
            int z = Mathf.RoundToInt(CurveEasing.GetEasingPosition(parent.childEaseZ, parent.z, parent.z + parent.childZ * parent.children, n / (float)parent.children));
            int x = Mathf.RoundToInt(CurveEasing.GetEasingPosition(parent.childEaseX, parent.x, parent.x + parent.childX * parent.children, n / (float)parent.children));
            // Speed, upperX and size grow by their child step times n, while type, horming, level
            // and belongs are copied unchanged.
            Edit.Item child = new Edit.Item(z,
                                             x,
                                             parent.speed + parent.childSpeed * n,
                                             parent.upperX + parent.childUpperX * n,
                                             null,
                                             parent.type,
                                             parent.horming,
                                             parent.size + parent.childSize * n,
                                             parent.level,
                                             parent.belongs);
            // Each extra param is copied into a new object with its ease, so the child gets its
            // own entries.
            if (parent.extra.Any())
            {
                foreach(var e in parent.extra)
                {
                    child.extra.Add(new Edit.Item.ExtraParam(e.ParamType, e.Value, e.Begin, e.Duration) { Ease = e.Ease });
                }
            }

            // Grandchildren are built for every child. Their positions ease outward from the
            // child's rounded z and x, and their speed, upperX and size add both the child step
            // times n and the grandchild step times y.
            if (parent.children2 > 0)
            {
                int y = 1;
                // The loop runs once per entry in Companions, and y (1, 2, ...) is divided by
                // children2 to get the easing fraction.
                foreach (Edit.Item _ in parent.Companions)
                {
                    int gz = Mathf.RoundToInt(CurveEasing.GetEasingPosition(parent.grandEaseZ, z, z + parent.child2Z * parent.children2, y / (float)parent.children2));
                    int gx = Mathf.RoundToInt(CurveEasing.GetEasingPosition(parent.grandEaseX, x, x + parent.child2X * parent.children2, y / (float)parent.children2));
                    Edit.Item gchild = new Edit.Item(gz,
                                                     gx,
                                                     parent.speed + parent.childSpeed * n + parent.child2Speed * y,
                                                     parent.upperX + parent.childUpperX * n + parent.child2UpperX * y,
                                                     null,
                                                     parent.type,
                                                     parent.horming,
                                                     parent.size + parent.childSize * n + parent.child2Size * y,
                                                     parent.level,
                                                     parent.belongs);
                    if (parent.extra.Any())
                    {
                        foreach (var e in parent.extra)
                        {
                            gchild.extra.Add(new Edit.Item.ExtraParam(e.ParamType, e.Value, e.Begin, e.Duration) { Ease = e.Ease });
                        }
                    }
                    tempItems.Add(gchild);
                    y++;
                }
            }
            // Each child is queued after its own grandchildren.
            tempItems.Add(child);
        }
        // Histories are recorded as negated counts and steps before the fields are zeroed, so they
        // capture the values the parent held.
        temp.Add(parent.CreateHistory(EditCommand.AddChildren, -parent.children));

        // A second set of items is built around the parent itself. They use the grandchild
        // settings eased from the parent's own z and x, with no child step added.
        if (parent.children2 > 0)
        {
            temp.Add(parent.CreateHistory(EditCommand.AddGrandChildren, -parent.children2));
            int i = 1;
            foreach (Edit.Item _ in parent.Companions)
            {
                // The grandchild easing is reused, starting at the parent's position: with z =
                // 1000, child2Z = 50 and children2 = 2, a straight ease gives about 1025 and 1050.
                int pz = Mathf.RoundToInt(CurveEasing.GetEasingPosition(parent.grandEaseZ, parent.z, parent.z + parent.child2Z * parent.children2, i / (float)parent.children2));
                int px = Mathf.RoundToInt(CurveEasing.GetEasingPosition(parent.grandEaseX, parent.x, parent.x + parent.child2X * parent.children2, i / (float)parent.children2));
                Edit.Item pchild = new Edit.Item(pz,
                                                 px,
                                                 parent.speed + parent.child2Speed * i,
                                                 parent.upperX + parent.child2UpperX * i,
                                                 null,
                                                 parent.type,
                                                 parent.horming,
                                                 parent.size + parent.child2Size * i,
                                                 parent.level,
                                                 parent.belongs);
                if (parent.extra.Any())
                {
                    foreach (var e in parent.extra)
                    {
                        pchild.extra.Add(new Edit.Item.ExtraParam(e.ParamType, e.Value, e.Begin, e.Duration) { Ease = e.Ease });
                    }
                }
                tempItems.Add(pchild);
                i++;
            }
        }
        // Each non-zero step is recorded as its negative and then cleared. After a split, the
        // parent keeps no child or grandchild settings, so calling GrowUpItem on it again returns
        // an empty list at once.
        if (parent.childZ != 0) { temp.Add(parent.CreateHistory(EditCommand.AddChildZ, -parent.childZ)); parent.childZ = 0; }
        if (parent.childX != 0) { temp.Add(parent.CreateHistory(EditCommand.AddChildX, -parent.childX)); parent.childX = 0; }
        if (parent.childUpperX != 0) { temp.Add(parent.CreateHistory(EditCommand.AddChildUpperX, -parent.childUpperX)); parent.childUpperX = 0; }
        if (parent.childSpeed != 0) { temp.Add(parent.CreateHistory(EditCommand.AddChildSpeed, -parent.childSpeed)); parent.childSpeed = 0; }
        if (parent.childSize != 0) { temp.Add(parent.CreateHistory(EditCommand.AddChildSize, -parent.childSize)); parent.childSize = 0; }
        if (parent.childEaseZ != 0) { temp.Add(parent.CreateHistory(EditCommand.AddChildEaseZ, -parent.childEaseZ)); parent.childEaseZ = 0; }
        if (parent.childEaseX != 0) { temp.Add(parent.CreateHistory(EditCommand.AddChildEaseX, -parent.childEaseX)); parent.childEaseX = 0; }
        if (parent.child2Z != 0) { temp.Add(parent.CreateHistory(EditCommand.AddGrandChildZ, -parent.child2Z)); parent.child2Z = 0; }
        if (parent.child2X != 0) { temp.Add(parent.CreateHistory(EditCommand.AddGrandChildX, -parent.child2X)); parent.child2X = 0; }
        if (parent.child2UpperX != 0) { temp.Add(parent.CreateHistory(EditCommand.AddGrandChildUpperX, -parent.child2UpperX)); parent.child2UpperX = 0; }
        if (parent.child2Speed != 0) { temp.Add(parent.CreateHistory(EditCommand.AddGrandChildSpeed, -parent.child2Speed)); parent.child2Speed = 0; }
        if (parent.child2Size != 0) { temp.Add(parent.CreateHistory(EditCommand.AddGrandChildSize, -parent.child2Size)); parent.child2Size = 0; }
        if (parent.grandEaseZ != 0) { temp.Add(parent.CreateHistory(EditCommand.AddGrandChildEaseZ, -parent.grandEaseZ)); parent.grandEaseZ = 0; }
        if (parent.grandEaseX != 0) { temp.Add(parent.CreateHistory(EditCommand.AddGrandChildEaseX, -parent.grandEaseX)); parent.grandEaseX = 0; }
        // The counts are zeroed here; the AddChildren and AddGrandChildren entries above already
        // hold their negated values.
        parent.children = 0;
        parent.children2 = 0;
        // DeleteChildren runs while the Children and Companions lists are still filled, and the
        // parent's view is rebuilt only after both lists are cleared.
        parent.DeleteChildren();
        parent.Children.Clear();
        parent.Companions.Clear();
        InstantiateItem(parent);
        //生成の回数
        foreach (var item in tempItems)
        {
            // The new items are created only after the parent is reset. Each is filed by type
            // through LoadCreateItem and gets its own Create history entry.
            LoadCreateItem(item);
            temp.Add(item.CreateHistory(EditCommand.Create));
        }
        return temp;
    }

    //アイテムの選択
    private void SelectItem(Edit.Item item)
    {
        // The shared flag is set so that move, copy and the other selection actions accept the
        // selection.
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

    /// <summary>
    /// Selects every unselected item of the current mode. Unlike SelectItem and SelectItems, it
    /// neither sets itemSelecting nor plays a sound, and the Any check skips the loop when all
    /// items are already selected.
    /// </summary>
    private void SelectAllItems()
    {
        var items = GetCurrentItems();
        if (items.Any(x => x.IsSelected == false))
        {
            foreach(var item in items.Where(x => x.IsSelected == false))
            {
                item.Select();
            }
        }
    }

    //アイテムの選択解除
    private void UnSelectItem(Edit.Item item)
    {
        item.UnSelect();

        // The flag is cleared only when no item in any of the three lists is still selected, not
        // just the current mode's items.
        if (AllItems().Count(i => i.IsSelected) == 0)
        {
            itemSelecting = false;
        }
        PlaySE(Field.SoundEffect.UnSelect);
    }

    //アイテムの選択を全て解除
    public void UnSelectItems()
    {
        // Unselects across all three lists, whatever the mode. AllItems returns a new list, so
        // this loop does not run over the stored lists themselves.
        foreach (var item in AllItems().Where(i => i.IsSelected))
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
        // Only the current mode's selected items move, by one grid step: UP adds Target.gridZ to z
        // and DOWN subtracts it, while RIGHT and LEFT do the same with gridX on x. Any other
        // string matches no case, so nothing moves, but the Move sound still plays.
        foreach (var item in GetCurrentItems().Where(i => i.IsSelected))
        {
            switch (arrow)
            {
                case "UP":
                    // Each history entry is created before its move and carries the same delta as
                    // the move.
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
        // Copying replaces the clipboard. It is filled with new, detached items whose belongs is
        // 0, not with the selected items themselves.
        clipboardItems.Clear();
        foreach (Edit.Item item in GetCurrentItems().Where(i => i.IsSelected))
        {
            Edit.Item newItem = new Edit.Item(item.z, item.x, item.speed, item.upperX, null, item.type, item.horming, item.size, item.level, 0);
            newItem.y = item.y;
            newItem.rotation = item.rotation;
            newItem.ignoreBpm = item.ignoreBpm;
            newItem.ex = item.ex;

            // Child and grandchild settings are copied as numbers, so a pasted item can later be
            // split with GrowUpItem just like its source.
            newItem.children = item.children;
            newItem.childZ = item.childZ;
            newItem.childX = item.childX;
            newItem.childUpperX = item.childUpperX;
            newItem.childSpeed = item.childSpeed;
            newItem.childSize = item.childSize;
            newItem.childEaseZ = item.childEaseZ;
            newItem.childEaseX = item.childEaseX;

            newItem.children2 = item.children2;
            newItem.child2Z = item.child2Z;
            newItem.child2X = item.child2X;
            newItem.child2UpperX = item.child2UpperX;
            newItem.child2Speed = item.child2Speed;
            newItem.child2Size = item.child2Size;
            newItem.grandEaseZ = item.grandEaseZ;
            newItem.grandEaseX = item.grandEaseX;

            // Extras are copied into new ExtraParam objects, so clipboard entries do not share
            // them with the source item.
            if (item.extra.Count() > 0)
            {
                foreach (var point in item.extra)
                {
                    newItem.extra.Add(new Edit.Item.ExtraParam(point.ParamType, point.Value, point.Begin, point.Duration));
                }
            }
            clipboardItems.Add(newItem);
        }
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Item", clipboardItems.Count(), EditLog.ActionKind.COPY);
        PlaySE(Field.SoundEffect.Copy);
    }

    //アイテムの貼り付
    private void PasteItems(int z, int x, bool mirror = false)
    {
        // An empty clipboard fails before any mode filtering is done.
        if (clipboardItems.Count == 0)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONCOPY, "Item");
            PlaySE(Field.SoundEffect.Failed);
            return;
        }
        List<TeamEntry> histories = new List<TeamEntry>();
        List<Edit.Item> copiedItemsTemp = new List<Edit.Item>();
        // In free mode the clipboard list itself is used. The other modes keep only the belongs
        // codes that their own list holds. If no mode matches, the list stays empty and the paste
        // fails just below.
        if (itemModeCtrl.ModeFree())
        {
            copiedItemsTemp = clipboardItems;
        }
        else if (editUI.ModePudding())
        {
            // In Pudding mode, only items that will be pasted with a ctk in the Pudding..Clover code
            // range are pasted. This relies on those codes being contiguous.
            copiedItemsTemp = clipboardItems.Where(i => ItemType2Belongs(i.type) >= Edit.BelongsCodes.BelongsPudding && ItemType2Belongs(i.type) <= Edit.BelongsCodes.BelongsClover).ToList();
        }
        else if (editUI.ModeFlick())
        {
            copiedItemsTemp = clipboardItems.Where(i => ItemType2Belongs(i.type) == Edit.BelongsCodes.BelongsCode410 || ItemType2Belongs(i.type) == Edit.BelongsCodes.BelongsCode411).ToList();
        }
        else if (editUI.ModeTapioca())
        {
            // Tapioca mode keeps belongs codes from Donut to Blossom inclusive, which relies on
            // those codes being contiguous.
            copiedItemsTemp = clipboardItems.Where(i => ItemType2Belongs(i.type) >= Edit.BelongsCodes.BelongsDonut && ItemType2Belongs(i.type) <= Edit.BelongsCodes.BelongsBlossom).ToList();
        }

        // This also catches a clipboard whose items all fall outside the current mode.
        if (copiedItemsTemp.Count == 0)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONCOPY, "Item");
            PlaySE(Field.SoundEffect.Failed);
            return;
        }

        List<Edit.Item> tempItems = new List<Edit.Item>();
        // The offset uses the smallest z of the whole clipboard, not of the filtered list. With
        // clipboard z values 200 and 260 and a paste at z = 1000, the items land at 1000 and 1060.
        int firstZ = clipboardItems.Min(i => i.z);
        foreach (Edit.Item copyItem in copiedItemsTemp)
        {
            // With mirror set, x and upperX are negated, and so are the child and grandchild x and
            // upperX steps below. Z values, speeds and sizes are kept.
            var newItem = new Edit.Item(z + copyItem.z - firstZ,
                                        mirror? copyItem.x * -1: copyItem.x,
                                        copyItem.speed,
                                        mirror ? copyItem.upperX * -1 : copyItem.upperX,
                                        null,
                                        copyItem.type,
                                        copyItem.horming,
                                        copyItem.size,
                                        copyItem.level, 0);

            newItem.IsSelected = false;
            newItem.y = copyItem.y;
            newItem.rotation = copyItem.rotation;
            newItem.ignoreBpm = copyItem.ignoreBpm;
            newItem.ex = copyItem.ex;

            newItem.children = copyItem.children;
            newItem.childZ = copyItem.childZ;
            newItem.childX = mirror ? copyItem.childX * -1 : copyItem.childX;
            newItem.childUpperX = mirror ? copyItem.childUpperX * -1 : copyItem.childUpperX;
            newItem.childSpeed = copyItem.childSpeed;
            newItem.childSize = copyItem.childSize;
            newItem.childEaseZ = copyItem.childEaseZ;
            newItem.childEaseX = copyItem.childEaseX;

            newItem.children2 = copyItem.children2;
            newItem.child2Z = copyItem.child2Z;
            newItem.child2X = mirror ? copyItem.child2X * -1 : copyItem.child2X;
            newItem.child2UpperX = mirror ? copyItem.child2UpperX * -1 : copyItem.child2UpperX;
            newItem.child2Speed = copyItem.child2Speed;
            newItem.child2Size = copyItem.child2Size;
            newItem.grandEaseZ = copyItem.grandEaseZ;
            newItem.grandEaseX = copyItem.grandEaseX;

            if (copyItem.extra.Count() > 0)
            {
                foreach (var point in copyItem.extra)
                {
                    newItem.extra.Add(new Edit.Item.ExtraParam(point.ParamType, point.Value, point.Begin, point.Duration));
                }
            }

            // A single pasted item takes the x passed in (negated when mirroring) instead of its
            // copied x. With several items, their copied x values are kept, so the group keeps its
            // shape.
            if (copiedItemsTemp.Count == 1)
            {
                newItem.x = mirror ? x * -1 : x;
            }

            // belongs is recomputed from type because the clipboard copies carry 0.
            newItem.belongs = ItemType2Belongs(newItem.type);
            // This is the CreateItem overload that takes an existing item and a type, not the
            // one-argument version above.
            CreateItem(newItem, copyItem.type);
            tempItems.Add(newItem);
            histories.Add(newItem.CreateHistory(EditCommand.Create));
        }
        AddHistories(histories);

        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Item", tempItems.Count(), EditLog.ActionKind.PASTE);
        PlaySE(Field.SoundEffect.Paste);
        // Everything is unselected first, so only the pasted items remain selected, and a
        // following move or mirror acts on them.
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
        // Delete works on selected items in all three lists, while move, copy and cut use only the
        // current mode. ToList takes a fixed copy first, because each item's own list is handed to
        // Delete inside the loop.
        foreach (Edit.Item item in AllItems().Where(i => i.IsSelected).ToList())
        {
            // The history entry is built while the item is still intact, before Delete runs.
            histories.Add(item.CreateHistory(EditCommand.Delete));
            item.Delete(GetItems(item.type));
            editObjects.Remove(item);
            count++;
        }

        // Every selected item has just been deleted, so the flag is cleared without checking the
        // lists.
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
        // The selection is copied with ToList before the loop, because items are deleted while it
        // runs.
        var selected = GetCurrentItems().Where(i => i.IsSelected).ToList();
        foreach (Edit.Item item in selected)
        {
            // The selected items themselves, not copies, go into the clipboard, and they keep
            // their belongs value.
            clipboardItems.Add(item);
            item.Delete(GetItems(item.type));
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
        // For each selected item of the current mode, a 410 or 411 item first swaps type, with its
        // view rebuilt and selected again. Then the item is mirrored around x and its children are
        // repositioned.
        foreach (Edit.Item item in GetCurrentItems().Where(i => i.IsSelected))
        {
            int oldValue = item.x;
            int oldType = item.type;
            if (item.type == Edit.BelongsCodes.BelongsCode410 || item.type == Edit.BelongsCodes.BelongsCode411)
            {
                item.Delete();
                item.type = GetChangeType(item.type);
                InstantiateItem(item);
                item.Select();
                // The type change is recorded as new code minus old code, as in ChangeItem.
                histories.Add(item.CreateHistory(EditCommand.AddType, item.type - oldType));
                
            }
            item.Mirror(x);
            // The X history is taken after Mirror, as new x minus old x, so it holds the actual
            // shift.
            histories.Add(item.CreateHistory(EditCommand.AddX, item.x - oldValue));

            // Children and easing are updated only after the item's own x has changed.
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
        // Lists are chosen by type: Donut, Crepe, Castella and Blossom go to SpeedItems, 410 and
        // 411 go to BonusItems, and Pudding and the shape types go to NormalItems. Any other type
        // gets a fresh empty list, so adding to it stores nothing.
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
        // Builds a new list on each call, in the order Normal, Bonus, Speed. Adding to or removing
        // from it does not change the three stored lists.
        return NormalItems.Concat(BonusItems).Concat(SpeedItems).ToList();
    }

    //アイテムが属するリストを取得
    private List<Edit.Item> GetItemList(Edit.Item item)
    {
        // Chooses by belongs rather than type, and treats Pudding to Clover as one contiguous
        // range of codes.
        if(item.belongs >= Edit.BelongsCodes.BelongsPudding && item.belongs <= Edit.BelongsCodes.BelongsClover) { return NormalItems; }
        if(item.belongs == Edit.BelongsCodes.BelongsDonut || item.belongs == Edit.BelongsCodes.BelongsCrepe || item.belongs == Edit.BelongsCodes.BelongsCastella || item.belongs == Edit.BelongsCodes.BelongsBlossom) { return SpeedItems; }
        if(item.belongs == Edit.BelongsCodes.BelongsCode410 || item.belongs == Edit.BelongsCodes.BelongsCode411) { return BonusItems; }
        return new List<Edit.Item>();
    }

    //モードによって分別して取得
    private List<Edit.Item> GetCurrentItems()
    {
        // Free mode counts only while item mode is on, and the result is then a new combined list.
        // Tapioca, Pudding and Flick return the stored lists themselves, and when no mode matches,
        // the result is a new empty list.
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

    /// <summary>
    /// Removes SpeedItems entries that repeat the z and x of an earlier entry. Marking first and
    /// deleting afterwards keeps SpeedItems unchanged while the foreach runs over it, since a List
    /// changed during enumeration throws.
    /// </summary>
    public void DistinctTapiocas()
    {
        List<Edit.Item> removeList = new List<Edit.Item>();
        // The counts before and after are written to the Unity log, so the number removed can be
        // checked.
        Debug.Log("Before tapiocas: " + SpeedItems.Count);
        foreach (Edit.Item item in SpeedItems)
        {
            // Every item that shares z and x with an earlier one is marked, so the first of each
            // group stays. The check is quadratic in the list size.
            if (SpeedItems.First(i => i.z == item.z && i.x == item.x) != item && !removeList.Contains(item))
            {
                removeList.Add(item);
            }
        }

        foreach(var item in removeList)
        {
            // Each marked item is deleted using SpeedItems as its list.
            item.Delete(SpeedItems);
        }
        Debug.Log("After tapiocas: " + SpeedItems.Count);
    }

}
