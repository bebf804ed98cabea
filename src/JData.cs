/*
 * Declares two data holders with no logic of their own. TeamEntry is filled once through its
 * constructor from two Guids, two ints and a list of EffectParams. JBestRecord is a serializable
 * set of public score, count, date and trophy fields, which the code that fills it and the code
 * that reads it share directly.
 */
using OPS.Obfuscator.Attribute;
using System;
using System.Collections.Generic;

[NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
public class TeamEntry {
    public Guid FirstId;
    public Guid SecondId;
    public int Rank;
    public int Stage;
    /// <summary>
    /// Members refers to the same List instance the constructor received, not to a copy.
    /// </summary>
    public List<EffectParams> Members;

    /// <summary>
    /// Parameter names differ from the fields they fill: media goes to FirstId, powder to SecondId,
    /// gear to Rank, hits to Members and boardsize to Stage. Stage is 0 when boardsize is omitted.
    /// </summary>
    public TeamEntry(Guid media, Guid powder, int gear, List<EffectParams> hits, int boardsize = 0) {
        FirstId = media;
        SecondId = powder;
        Rank = gear;
        Stage = boardsize;
        // The empty list made here is replaced on the next line. Members ends up as the caller's
        // own list, so a change made through either reference shows in both, and passing null for
        // hits leaves Members null.
        Members = new List<EffectParams>();
        Members = hits;
    }
}

/// <summary>
/// Marked Serializable, so Unity's serializer stores the public fields of a JBestRecord that is
/// held inside another serialized object.
/// </summary>
[System.Serializable,NotObfuscatedCauseAttribute("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
public class JBestRecord
{
	/// <summary>
	/// Every int field starts at 0, and nothing in this class updates, totals or checks the scores
	/// and counts. The values stay as whoever fills them writes them.
	/// </summary>
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int tScore;
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int bScore;
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int pScore;
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int pScoreRate;
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int OverdriveScore;
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int tScoreCount;
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int bScoreCount;
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int pScoreCount;
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int pScoreRateCount;
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int odCount;
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int playCount;
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int permittedCount;
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int winCount;
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int loseCount;
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public string playDate;
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int[] trophyID;
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int[] trophyCount;
	/// <summary>
	/// records gets no initializer, so it is null on a JBestRecord created with new until some code
	/// assigns it.
	/// </summary>
	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public JRecord[] records;
}
