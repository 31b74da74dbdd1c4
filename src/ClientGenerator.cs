/*
 * Builds client objects from a list of prefab definitions ordered by level, and supplies random
 * client names read from per-language text assets. Start sorts the definitions by level
 * requirement when needed and loads the name lists for the current localization language; Update
 * reloads them whenever that language changes. GenerateClient chooses a definition in one of three
 * ways: from a saved profile, from a forced debug index, or at random among the definitions the
 * player's level reaches. It then instantiates that definition's prefab and attaches a Client
 * holding the definition and a profile. RandomName draws from the male or female list that
 * LoadNames filled.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClientGenerator : MonoBehaviour
{
    [System.Serializable]
    public enum EClientType
    {
        Collie,
        Dalmatian,
        Husky,
        Labrador,
    }

    /// <summary>
    /// Definition of a type of client to spawn, by level.
    /// </summary>
    [System.Serializable]
    public class C_ClientDef
    {
        public C_ClientDef()
        {
        }

        /// <summary>
        /// Ctor.
        /// </summary>
        public C_ClientDef(int levelReq, Object prefab, EClientType type, Client.EGenderType forcedGender)
        {
            m_LevelRequirement = levelReq;
            m_Prefab = prefab;
            m_Type = type;
            m_ForcedGender = forcedGender;
        }

        public int m_LevelRequirement;  //when to start spawning the client
        public Object m_Prefab;
        public EClientType m_Type;
        /// <summary>
        /// Passed to the random profile generation in GenerateClient, so a definition can pin its
        /// client's gender; Any leaves the choice open.
        /// </summary>
        public Client.EGenderType m_ForcedGender = Client.EGenderType.Any;
    };

    /// <summary>
    /// Kept ascending by m_LevelRequirement once Start has run. Positions in this list are stored
    /// in profiles as DefinitionIndex and used by m_ForceElement, so reordering entries changes
    /// which prefab a saved client reloads with.
    /// </summary>
    public List<C_ClientDef> m_ClientDefinitions = new List<C_ClientDef>();


    /// <summary>
    /// Any value of 0 or more bypasses level-based selection and must be a valid index into
    /// m_ClientDefinitions; any negative value keeps normal selection.
    /// </summary>
    public int m_ForceElement = -1;   //force the client creation to use a certain element of the prefab list (for debugging; disable otherwise

    public bool Started { get; set; }

    //Client first and last name text files available in different languages
    private static readonly string kMaleTag = "(M)";
    private static readonly string kFemaleTag = "(F)";

    /// <summary>
    /// Fallback name file used when no asset name ends with the language; a negative or
    /// out-of-range value disables the fallback, and LoadNames then logs an error instead.
    /// </summary>
    public int m_DefaultNameFileElementIndex;

    /// <summary>
    /// Language of the names currently loaded; it is only updated when a file was found, so a
    /// failed load is retried by Update on the next frame.
    /// </summary>
    private string m_CurrentLanguage;
    private System.Collections.Generic.List<string> m_MaleClientNames = new System.Collections.Generic.List<string>();
    private System.Collections.Generic.List<string> m_FemaleClientNames = new System.Collections.Generic.List<string>();
    public System.Collections.Generic.List<TextAsset> m_NameFiles = new System.Collections.Generic.List<TextAsset>();

    private Localization m_Localization;


	// Use this for initialization
	void Start ()
    {
        //want a list that's sorted ascending by level, so rebuild it if was incorrectly entered in in editor
        if (!PrefabListIsOrderd())
        {
            // List.Sort is not stable, so definitions sharing a level may swap places when a sort
            // happens; the ordering check skips the sort when the inspector order is already
            // ascending.
            m_ClientDefinitions.Sort(ClientPrefabCompare);
        }

        m_Localization = Localization.instance;
        // Start runs before the first Update, so m_Localization is set before Update reads it.
        LoadNames(m_Localization.currentLanguage);

        Started = true;
	}

    private void Update()
    {
        // Load the names 
        if (m_Localization.currentLanguage != m_CurrentLanguage)
        {
            LoadNames(m_Localization.currentLanguage);
        }
    }

#region Load Name
    // Finds the name file and loads the names.
    private void LoadNames(string language)
    {
        TextAsset asset = null;

        // A file matches when its asset name ends with the language string; the first match in
        // list order wins.
        foreach (TextAsset t in m_NameFiles)
        {
            if (t.name.EndsWith(language))
            {
                asset = t;
                break;
            }
        }

        // For example, with three files and the default index at 1, a language with no matching
        // file loads m_NameFiles[1] and logs a warning.
        if (asset == null && m_DefaultNameFileElementIndex >= 0 && m_DefaultNameFileElementIndex < m_NameFiles.Count)
        {
            asset = m_NameFiles[m_DefaultNameFileElementIndex];
            Debug.LogWarning("Failed to find file for language '" + language + "'; using default: " + asset.name + ".");
        }

        if (asset != null)
        {
            // The lists are cleared only once a file is known, so a failed load keeps the previous
            // names available to RandomName.
            m_CurrentLanguage = language;
            m_MaleClientNames.Clear();
            m_FemaleClientNames.Clear();

            bool isInBlockComment = false;

            // Each line is read in turn; C-style comments are stripped before tags are checked,
            // and the block-comment state carries across lines.
            ByteReader reader = new ByteReader(asset);
            while (reader.canRead)
            {
                string line = reader.ReadLine() ?? string.Empty;

                //test for comment block
                if (isInBlockComment)
                {
                    int blockEndIndex = line.IndexOf("*/");
                    if (blockEndIndex != -1)
                    {
                        isInBlockComment = false;
                        line = line.Substring(blockEndIndex + 2);
                    }
                    else
                    {
                        continue;
                    }
                }

                int lineCommentIndex = line.IndexOf("//");
                if (lineCommentIndex != -1)
                {
                    //strip out '//' comment
                    line = line.Substring(0, lineCommentIndex);
                }
                else
                {
                    int openBlockCommentIndex = line.IndexOf("/*");
                    if (openBlockCommentIndex != -1)
                    {
                        line = line.Substring(0, openBlockCommentIndex);
                        isInBlockComment = true;
                    }
                }


                // A blank line, or one emptied by comment stripping, holds no name.
                if (line.Trim().Length == 0)
                {
                    continue;
                }

                // Tags match case-insensitively, and the name is whatever precedes the tag,
                // untrimmed. For example, "Rex (m) // note" becomes "Rex (m) " after stripping,
                // the tag is found at index 4, and "Rex " is added to the male list; a line with
                // no tag goes to both lists.
                int maleIndex = -1;
                int femaleIndex = -1;

                //store in appropriate list
                if ((maleIndex = line.IndexOf(kMaleTag, System.StringComparison.InvariantCultureIgnoreCase)) != -1)
                {
                    line = line.Substring(0, maleIndex);
                    m_MaleClientNames.Add(line);
                }
                else if ((femaleIndex = line.IndexOf(kFemaleTag, System.StringComparison.InvariantCultureIgnoreCase)) != -1)
                {
                    line = line.Substring(0, femaleIndex);
                    m_FemaleClientNames.Add(line);
                }
                else
                {
                    //no tag; add to both lists

                    m_MaleClientNames.Add(line);
                    m_FemaleClientNames.Add(line);
                }
            }
        }
        else
        {
            // Both lists stay as they were before this call, and m_CurrentLanguage is not updated,
            // so this branch is reached again on every following frame while the language is
            // unchanged.
            Debug.LogError("Client Name File not supplied for the language '" + language + "' and the default element index is out of bounds");
        }
    }
#endregion
    //---------------------------------------------------------------------------------------------
    private int ClientPrefabKeyCompare(int x, C_ClientDef y)
    {
        // Compares a bare level key against a definition's level requirement, giving the same
        // -1/0/1 ordering as ClientPrefabCompare, so the binary search can run over the sorted
        // list with an int key.
        if (x == y.m_LevelRequirement)
        {
            return 0;
        }
        else
        {
            return (x > y.m_LevelRequirement ? 1 : -1);
        }
    }

    //---------------------------------------------------------------------------------------------
    private int ClientPrefabCompare(C_ClientDef x, C_ClientDef y)
    {
        if (x.m_LevelRequirement == y.m_LevelRequirement)
        {
            return 0;
        }
        else
        {
            return (x.m_LevelRequirement > y.m_LevelRequirement ? 1 : -1);
        }
    }

    //---------------------------------------------------------------------------------------------
    private bool PrefabListIsOrderd()
    {
        // Checks adjacent pairs only; an empty or single-entry list counts as ordered.
        for (int i = 0; i < (m_ClientDefinitions.Count - 1); i++)
        {
            if (ClientPrefabCompare(m_ClientDefinitions[i], m_ClientDefinitions[i + 1]) > 0)
            {
                return false;
            }
        }

        return true;
    }

    // Method for returning a random name
    //---------------------------------------------------------------------------------------------
    public string RandomName(Client.EGenderType gender)
    {
        // Returns null for genders other than Male or Female, such as Any, and when the chosen
        // list is empty; the int Random.Range excludes its maximum, so every index from 0 to Count
        // - 1 can be picked.
        switch (gender)
        {
            case Client.EGenderType.Male:   // male
            if (m_MaleClientNames.Count == 0)
            {
                return null;
            }
            return m_MaleClientNames[Random.Range(0, m_MaleClientNames.Count)];

            case Client.EGenderType.Female: // female
            if (m_FemaleClientNames.Count == 0)
            {
                return null;
            }
            return m_FemaleClientNames[Random.Range(0, m_FemaleClientNames.Count)];

            default:
            {
                return null;
            }
        }
    }

    //---------------------------------------------------------------------------------------------
    public Client GenerateClient(Vector3 spawnPos, Quaternion spawnRot, Client.C_Profile baseOn = null)
    {
        // Returns null when no definition is eligible or when the prefab does not instantiate as a
        // GameObject.
        int definitionIndex;
        if(baseOn != null)
        {
            // A saved profile reuses its stored definition index, so a reloaded client gets the
            // same prefab, provided the list order has not changed.
            definitionIndex = baseOn.DefinitionIndex;
        }
        else if (m_ForceElement < 0)
        {
            //determine which is the highest definition we match
            int eligibleMinIndex = 0, eligibleMaxIndex = -1;

            // Walks down from the player's level, treating a search result of -1 as no definition
            // at that level, and stops at the first level that yields an index or after level 0.
            // For example, with requirements 0, 0, 3, 7 and player level 5, levels 5 and 4 give -1
            // and level 3 gives index 2.
            for (int level = PlayerLevel.Instance.Level;
                eligibleMaxIndex == -1 && level > -1;
                level--)
            {
                //recalculate range on each iteration, pushing back the minimum index
                eligibleMaxIndex = LucidStaticUtils.BinarySearchIntKey<C_ClientDef>
                (
                    level, m_ClientDefinitions, 0, m_ClientDefinitions.Count - 1,
                    ClientPrefabKeyCompare, LucidStaticUtils.EBinarySearchOption.FindLastInstance
                );
            }

            // Still -1 after reaching level 0 means no definition is reachable, so no client is
            // made.
            if (eligibleMinIndex > eligibleMaxIndex)
            {
                return null;
            }

            // The int overload of Random.Range excludes its maximum, so + 1 takes the top eligible
            // definition in.
            definitionIndex = Random.Range(eligibleMinIndex, eligibleMaxIndex + 1);
        }
        else
        {
            definitionIndex = m_ForceElement;
        }

        // The "as GameObject" cast gives null when the prefab is not a GameObject, and that case
        // returns null below.
        GameObject newObj = Instantiate(m_ClientDefinitions[definitionIndex].m_Prefab, spawnPos, spawnRot) as GameObject;
        if (newObj == null)
        {
            return null;
        }

        Client newClient = newObj.GetComponent<Client>();
        if(newClient == null)
        {
            // Prefabs without a Client component still work, because one is added here.
            newClient = newObj.AddComponent<Client>();
        }
        newClient.Definition = m_ClientDefinitions[definitionIndex];

        Client.EGenderType forcedGender = newClient.Definition.m_ForcedGender;
        // A passed-in profile is kept as is; otherwise a random profile is built for the current
        // player level, honouring the definition's forced gender.
        newClient.Profile = ((baseOn != null) ? baseOn : Client.C_Profile.GenerateRandom(PlayerLevel.Instance.Level, this, forcedGender));
        // Recording the index lets a later save and reload rebuild the client with the same
        // definition.
        newClient.Profile.DefinitionIndex = definitionIndex;

        return newClient;
    }
}
