using System.IO;
using System.Linq;
using Stubs;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class CardTests
{
	static void Type(CardEditor editor, string field, string text) => ((TMP_InputField)User.Get(editor, field)).text = text;

	// The card editor refuses an export without a file name (the selector's log says so, nothing is
	// written); a card made in it is exported, the file name then reads as an update, the card shows in the card
	// list, is dropped into a deck slot, and after a restart the play uses it and its record keeps it.
	[Fact]
	public void CardFromEditorToDeckToPlayAndRecord()
	{
		string data = Run.NewData();
		string chart = User.FirstSong(data);
		User.Edit(data, true, "SaveBestRecord");
		User.AutoOff(data);
		Run.Start(data);
		var editor = Run.Find<CardEditor>();
		editor.ExportIni();
		Assert.Equal("iniファイル名を入力してください。", User.Text<SelectLogger>("textLog"));
		Assert.Empty(Directory.GetFiles(KANGEKI.cardDirectory));
		Engine.Step(120);
		Type(editor, "ifName", "Ace Card");
		editor.TextEndName();
		Type(editor, "ifAtk", "321");
		editor.TextEndAtk();
		Type(editor, "ifFilename", "ace");
		editor.ExportIni();
		Engine.Step(1);
		editor.TextEndFileName();
		Assert.Equal("Update", User.Text<CardEditor>("textExportLabel"));
		CardListCtrl item = Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<CardListCtrl>()).Single(c => c.cardProp != null);
		Assert.Equal(("Ace Card", 321), (item.cardProp.name, item.cardProp.atk));
		var slot = ((DeckingCard[])User.Get(Run.Find<SelectorCtrl>(), "deckingCards"))[1];
		slot.OnDrop(new PointerEventData(null) { pointerDrag = item.gameObject });
		Assert.Equal("Ace Card", slot.cardProp.name);

		User.NewProcess();
		User.Play(data, 0, KeyCode.LeftShift, (181, KeyCode.P));
		Assert.Equal("Ace Card", GameCtrl.cardProps[1].name);
		Assert.Equal("321", User.Text<UICtrl>("centerBaseAtk"));
		User.Back();
		var record = JsonUtility.FromJson<BestRecord>(File.ReadAllText(chart.Replace(".kngk", ".krc"))).records.Single();
		Assert.Equal(("Ace Card", 321), (record.cards[1].name, record.cards[1].atk));
		Run.NoErrors();
	}
}
