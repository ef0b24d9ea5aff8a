/*
 * Holds one placeable decoration's data (id, grid footprint, obstruction flag, model asset names
 * and category) and finds a record by id in a list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using System.IO;

	[System.Serializable]
	public class DecorationInfo
	    {
        [Serializable]
        public enum DecorationType
        {
            Enclosure,
            Concession,
            Decoration,
            Expansion,
            Obstruction,
            Path,
            PowerUp
        }

        public string id;
	    public int width;
	    public int height;
	    public bool obstruction;
	    public List<string> modelAssets;
	    public DecorationType type;

	    /// <summary>
	    /// XmlSerializer requires a public parameterless constructor on the types it creates.
	    /// </summary>
	    public DecorationInfo() { }
	    public DecorationInfo( string id, int width, int height, bool obstruction, List<string> modelAsset, DecorationType type) {
	        this.id = id;
	        this.width = width;
	        this.height = height;
	        this.obstruction = obstruction;
	        // Stores the caller's list itself, so later changes to that list show here.
	        this.modelAssets = modelAsset;
	        this.type = type;
	    }

	    /// <summary>
	    /// Scans in order and returns the first exact, case-sensitive id match, so duplicates after
	    /// it are never returned; returns null when nothing matches.
	    /// </summary>
	    public static DecorationInfo Get(List<DecorationInfo> list, string id) {
	        foreach (DecorationInfo info in list) {
	            if (info.id == id)
	                return info;
	        }
	        return null;
	    }
	    }
