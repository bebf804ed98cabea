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

	// Issue 8: a card made in the card editor is exported, shows in the card list, is dropped into a deck slot,
	// and after a restart the play uses it and its record keeps it.
	[Fact]
	public void CardFromEditorToDeckToPlayAndRecord()
	{
		string data = Run.NewData();
		string chart = User.FirstSong(data);
		User.Edit(data, true, "SaveBestRecord");
		User.AutoOff(data);
		Run.Start(data);
		var editor = Run.Find<CardEditor>();
		Type(editor, "ifName", "Ace Card");
		editor.TextEndName();
		Type(editor, "ifAtk", "321");
		editor.TextEndAtk();
		Type(editor, "ifFilename", "ace");
		editor.TextEndFileName();
		editor.ExportIni();
		Engine.Step(1);
		CardListCtrl item = Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<CardListCtrl>()).Single(c => c.cardProp != null);
		Assert.Equal(("Ace Card", 321), (item.cardProp.name, item.cardProp.atk));
		var slot = ((DeckingCard[])User.Get(Run.Find<SelectorCtrl>(), "deckingCards"))[1];
		slot.OnDrop(new PointerEventData(null) { pointerDrag = item.gameObject });
		Assert.Equal("Ace Card", slot.cardProp.name);

		User.NewProcess();
		User.Play(data, 0, KeyCode.LeftShift, (181, KeyCode.P));
		Assert.Equal("Ace Card", GameCtrl.cardProps[1].name);
		Assert.Equal("321", User.Text<UICtrl>("centerBaseAtk"));
		Run.Find<GameCtrl>().ToSelectScene();
		Engine.Step(120);
		var record = JsonUtility.FromJson<BestRecord>(File.ReadAllText(chart.Replace(".kngk", ".krc"))).records.Single();
		Assert.Equal(("Ace Card", 321), (record.cards[1].name, record.cards[1].atk));
		Run.NoErrors();
	}

	// The card editor refuses an export without a file name (the selector's log says so, nothing is written), and
	// sees that a name already exported in the card folder would be an update.
	[Fact]
	public void CardEditorRefusesEmptyNameAndSeesExistingFile()
	{
		string data = Run.NewData();
		User.NewProcess();
		Run.Start(data);
		var editor = Run.Find<CardEditor>();
		editor.ExportIni();
		Assert.Equal("iniファイル名を入力してください。", User.Text<SelectLogger>("textLog"));
		Assert.Empty(Directory.GetFiles(KANGEKI.cardDirectory));
		Engine.Step(120);
		Type(editor, "ifFilename", "ace");
		editor.ExportIni();
		Assert.True(File.Exists(Path.Combine(KANGEKI.cardDirectory, "ace.ini")));
		Engine.Step(120);

		Run.Start(data);
		editor = Run.Find<CardEditor>();
		Type(editor, "ifFilename", "ace");
		editor.TextEndFileName();
		Assert.Equal("Update", User.Text<CardEditor>("textExportLabel"));
		Run.NoErrors();
	}
}
