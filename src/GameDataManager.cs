/*
 * Builds book and unit name lists from BookTool's TK, TKA and Dict level data, creating each list
 * on first access and caching it. Beside these lists it keeps a per-type selection of chosen
 * units. A selection list stays null until AddOrRemoveBookUnit first touches that type, and a book
 * leaves the selection when its last unit is removed. It also stores teams of account strings
 * under IDs 1..n, renumbered after each removal, and holds game setting flags. ClearTeam and
 * ClearGameData empty only the teams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using WELVEVIO;
using UnityEngine;

/// <summary>
/// 单词库管理
/// </summary>
public class GameDataManager : Singleton<GameDataManager>
{
    /// <summary>
    /// 书上名字
    /// </summary>
    private List<BookInfo> tk_Book;
    private List<BookInfo> tka_Book;
    private List<BookInfo> dic_Book;

    /// <summary>
    /// Built only once, from BookTool.TK.Levels, on first read. Later reads return the same list
    /// object.
    /// </summary>
    public List<BookInfo> TK_Book
    {
        get
        {
            if (tk_Book == null)
            {
                GetListBookInfo(BookTool.TK.Levels,out tk_Book);
            }
            return tk_Book;
        }
    }

    public List<BookInfo> TKA_Book
    {
        get
        {
            if (tka_Book == null)
            {
                GetListBookInfo(BookTool.TKA.Levels,out tka_Book);
            }
            return tka_Book;
        }
    }

    public List<BookInfo> DIC_Book
    {
        get
        {
            if (dic_Book == null)
            {
                GetListBookInfo(BookTool.Dict.Levels,out dic_Book);
            }
            return dic_Book;
        }
    }
    
    /// <summary>
    /// Adds one BookInfo per LevelData, in input order, holding the names of that level's Units.
    /// The out parameter lets each property fill its own cache field.
    /// </summary>
    private void GetListBookInfo(List<LevelData> levelDatas, out List<BookInfo> bookInfos)
    {
        bookInfos = new List<BookInfo>();
        foreach (LevelData tk in levelDatas)
        {
            bookInfos.Add(new BookInfo()
            {
                name = tk.name,
                units = tk.Units.Select(u => u.name).ToList()
            });
        }
    }

    /// <summary>
    /// Reading all three properties here builds any cache not yet built. The name lists are new
    /// objects on every call.
    /// </summary>
    public Dictionary<BookType, List<string>> GetAllBookName()
    {
        Dictionary<BookType, List<string>> books = new Dictionary<BookType, List<string>>();
        books.Add(BookType.TK, TK_Book.Select(tk => tk.name).ToList());
        books.Add(BookType.TKA, TKA_Book.Select(tka => tka.name).ToList());
        books.Add(BookType.DICTIONARY, DIC_Book.Select(dic => dic.name).ToList());
        return books;
    }

    public List<string> GetUnitNameByBook(BookType bookType, string bookname)
    {
        List<string> units = new List<string>();
        List<BookInfo> book = null;
        switch (bookType)
        {
            case BookType.TK:
                book = TK_Book;
                break;
            case BookType.TKA:
                book = TKA_Book;
                break;
            case BookType.DICTIONARY:
                book = DIC_Book;
                break;
        }

        // bookname must match a book of that type. Otherwise Find returns null and reading units
        // throws. The result is a copy, so callers can change it without touching the cache.
        units.AddRange(book.Find(bi => bi.name == bookname).units);
        
        return units;
    }

    /// <summary>
    /// 选中的所有单词本
    /// </summary>
    private List<BookInfo> select_tk_Book;
    private List<BookInfo> select_tka_Book;
    private List<BookInfo> select_dic_Book;

    /// <summary>
    /// One book's name with its unit names. It is used both for the cached catalogue and for the
    /// user's selection.
    /// </summary>
    public class BookInfo
    {
        public string name;
        public List<string> units;
    }

    /// <summary>
    /// BookType values other than the three listed change nothing.
    /// </summary>
    public void AddOrRemoveBookUnit(BookType bookType, string bookname, string unitname, bool isAdd)
    {
        switch (bookType)
        {
            case BookType.TK:
                BookUnitChange(ref select_tk_Book, bookname, unitname, isAdd);
                break;
            case BookType.TKA:
                BookUnitChange(ref select_tka_Book, bookname, unitname, isAdd);
                break;
            case BookType.DICTIONARY:
                BookUnitChange(ref select_dic_Book, bookname, unitname, isAdd);
                break;
        }
    }

    /// <summary>
    /// ref lets a still-null selection field be created here and stored back in the caller's field.
    /// </summary>
    private void BookUnitChange(ref List<BookInfo> bookInfos, string bookname, string unitname, bool isAdd)
    {
        if (bookInfos == null)
        {
            bookInfos = new List<BookInfo>();
        }
        var bookInfo = bookInfos.Find(book => book.name == bookname);
        if (bookInfo == null)
        {
            bookInfo = new BookInfo()
            {
                name = bookname,
                units = new List<string>()
            };
            bookInfos.Add(bookInfo);
        }
        if (isAdd)
        {
            // Adding a unit twice is ignored, and removing an absent unit does nothing.
            if (!bookInfo.units.Contains(unitname))
                bookInfo.units.Add(unitname);
        }
        else
        {
            if (bookInfo.units.Contains(unitname))
            {
                bookInfo.units.Remove(unitname);
            }
        }
        // Example: the selection is {Book1: [U1]} and U1 is removed, so Book1 is dropped and the
        // list is left empty rather than null. Removing a unit from an unselected book creates a
        // book entry and drops it again at once.
        if (bookInfo.units.Count <= 0)
        {
            bookInfos.Remove(bookInfo);   
        }
        Debug.Log(string.Join(",", bookInfo.units));
    }

    /// <summary>
    /// Returns false for unlisted types, for a never-touched selection, or when the book or unit is
    /// absent.
    /// </summary>
    public bool ExistBookUnit(BookType bookType, string bookname, string unitname)
    {
        bool result = false;
        switch (bookType)
        {
            case BookType.TK:
                result = ExistBookUnit(ref select_tk_Book, bookname, unitname);
                break;
            case BookType.TKA:
                result = ExistBookUnit(ref select_tka_Book, bookname, unitname);
                break;
            case BookType.DICTIONARY:
                result = ExistBookUnit(ref select_dic_Book, bookname, unitname);
                break;
        }

        return result;
    }

    private bool ExistBookUnit(ref List<BookInfo> bookInfos, string bookname, string unitname)
    {
        var result = false;
        if (bookInfos != null)
        {
            var bookInfo = bookInfos.Find(book => book.name == bookname);
            if (bookInfo!=null)
            {
                result = bookInfo.units.Contains(unitname);
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the selection's own units list, not a copy, so a caller's changes alter the
    /// selection. Returns null when the book has no selected units.
    /// </summary>
    public List<string> GetUnitInSelectBook(BookType bookType, string bookname)
    {
        List<string> units = null;
        BookInfo bookInfo = null;
        switch (bookType)
        {
            case BookType.TK:
                if (select_tk_Book!=null)
                {
                    bookInfo = select_tk_Book.Find(book => book.name == bookname);
                }
                break;
            case BookType.TKA:
                if (select_tka_Book!=null)
                {
                    bookInfo = select_tka_Book.Find(book => book.name == bookname);
                }
                break;
            case BookType.DICTIONARY:
                if (select_dic_Book!=null)
                {
                    bookInfo = select_dic_Book.Find(book => book.name == bookname);
                }
                break;
        }

        if (bookInfo != null)
        {
            units = bookInfo.units;
            Debug.Log(bookInfo.units.Count+":  " + string.Join(",", bookInfo.units));
        }
        return units;
    }

    /// <summary>
    /// Returns the selection field itself: null before any unit of that type was added, and
    /// possibly empty after removals.
    /// </summary>
    public List<BookInfo> GetSelectBook(BookType bookType)
    {
        switch (bookType)
        {
            case BookType.TK:
                return select_tk_Book;
            case BookType.TKA:
                return select_tka_Book;
            case BookType.DICTIONARY:
                return select_dic_Book;
        }

        return null;
    }


    /// <summary>
    /// 组队
    /// </summary>
    private Dictionary<int, List<string>> teamDic;
    /// <summary>
    /// The new ID is Count + 1. RemoveTeam renumbers keys to 1..Count, so with two teams the new
    /// team gets 3.
    /// </summary>
    public int NewTeam(List<string> accounts)
    {
        if (teamDic == null)
        {
            teamDic = new Dictionary<int, List<string>>();
        }

        var teamID = teamDic.Count + 1;
        teamDic.Add(teamID,accounts);
        return teamID;
    }

    /// <summary>
    /// Example: with teams 1, 2 and 3, removing 2 leaves two teams keyed 1 and 2. An ID held by a
    /// caller for a later team may then point to a different team.
    /// </summary>
    public void RemoveTeam(int teamID)
    {
        if (teamDic != null&&teamDic.ContainsKey(teamID))
        {
            teamDic.Remove(teamID);
            var newDic = new Dictionary<int, List<string>>();
            foreach (var kv in teamDic)
            {
                var newIndex = newDic.Count + 1;
                newDic.Add(newIndex,kv.Value);
            }

            teamDic = newDic;
        }
    }

    public Dictionary<int, List<string>> GetTeams()
    {
        return teamDic;
    }

    /// <summary>
    /// Returns the first team holding the account. teamId is -1 only when no teams exist. If the
    /// account is in no team, teamId holds the last key visited, so check the return value first.
    /// </summary>
    public bool IsGoup(string account,out int teamId)
    {
        var result = false;
        teamId = -1;
        if (teamDic != null)
        {
            foreach (var kv in teamDic)
            {
                result = kv.Value.Contains(account);
                teamId = kv.Key;
                
                if (result)
                {
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Sums member counts. An account listed in two teams counts twice.
    /// </summary>
    public int GetStudentCountInGame()
    {
        int result = 0;
        if (teamDic != null)
        {
            foreach (var kv in teamDic)
            {
                result += kv.Value.Count;
            }
        }
        return result;
    }
    
    
    /// <summary>
    /// 游戏设置
    /// </summary>
    public bool HasWord = true;
    public bool HasSentence = false;
    public bool HasDialogue = false;
    public bool IsRank = true;

    
    /// <summary>
    /// 清除游戏数据
    /// </summary>
    public void ClearTeam()
    {
        // Keeps the dictionary but empties it, so the next NewTeam starts again at ID 1. Book
        // caches and selections stay as they are.
        teamDic?.Clear();
    }
    
    /// <summary>
    /// Has the same effect as ClearTeam: only the teams are cleared.
    /// </summary>
    public void ClearGameData()
    {
        teamDic?.Clear();
    }   
}
