// Stand-in for the game's server data: users, friend lists, weekly best scores and gifts, in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    /// <summary>
    /// The server's state. Every call takes the lock, so calls run one at a time.
    /// </summary>
    public class GameStore
    {
        public const int GuestAuthType = 3;

        private readonly object gate = new object();
        private readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private readonly Dictionary<string, User> usersByUniqId = new Dictionary<string, User>();
        private readonly List<Gift> gifts = new List<Gift>();
        private int nextUserId = 1;

        /// <summary>Where this server serves its users' pictures; a player's picture is kept here, not at the sign-in service.</summary>
        public string AvatarBase = "";
        private int nextGiftId = 1;

        /// <summary>
        /// {authType, uniqId, firstName, lastName, profileUrl, email} (guests send only authType); the
        /// picture answered is this server's copy.
        /// The same authType and uniqId always give the same user; each guest login makes a new one.
        /// </summary>
        public Dictionary<string, object> Login(JsonElement body)
        {
            lock (gate)
            {
                int authType = ReadInt(body, "authType");
                string uniqId = ReadString(body, "uniqId");
                bool isGuest = authType == GuestAuthType || string.IsNullOrEmpty(uniqId);

                User user = null;
                if (!isGuest)
                {
                    usersByUniqId.TryGetValue(UniqKey(authType, uniqId), out user);
                }
                if (user == null)
                {
                    user = new User { Id = (nextUserId++).ToString(CultureInfo.InvariantCulture), Name = "Guest", ProfileUrl = "" };
                    users.Add(user.Id, user);
                    if (!isGuest)
                    {
                        usersByUniqId.Add(UniqKey(authType, uniqId), user);
                    }
                }
                if (!isGuest)
                {
                    string name = ((ReadString(body, "firstName") ?? "") + " " + (ReadString(body, "lastName") ?? "")).Trim();
                    user.Name = name.Length > 0 ? name : uniqId;
                    user.ProfileUrl = AvatarBase + user.Id;
                }

                return new Dictionary<string, object>
                {
                    { "userId", user.Id },
                    { "userNick", user.Name },
                    { "profileUrl", user.ProfileUrl }
                };
            }
        }

        /// <summary>
        /// {userId, authType, data:[{uniqId}]}. Replaces the user's friend list; the uniqIds are matched
        /// to users when the list is read, so friends who log in later still show up.
        /// </summary>
        public Dictionary<string, object> UploadFriends(JsonElement body)
        {
            lock (gate)
            {
                var user = FindUser(ReadString(body, "userId"));
                int authType = ReadInt(body, "authType");
                var friendKeys = new List<string>();
                foreach (var friend in ReadArray(body, "data"))
                {
                    string uniqId = ReadString(friend, "uniqId");
                    if (!string.IsNullOrEmpty(uniqId))
                    {
                        friendKeys.Add(UniqKey(authType, uniqId));
                    }
                }
                user.FriendKeys = friendKeys;
                return new Dictionary<string, object>();
            }
        }

        /// <summary>
        /// {userId, score}. Keeps the best score of the current week.
        /// </summary>
        public Dictionary<string, object> UploadScore(JsonElement body)
        {
            lock (gate)
            {
                var user = FindUser(ReadString(body, "userId"));
                int score = ReadInt(body, "score");
                int week = CurrentWeek();
                if (user.ScoreWeek != week)
                {
                    user.ScoreWeek = week;
                    user.BestScore = 0;
                }
                if (score > user.BestScore)
                {
                    user.BestScore = score;
                }
                return new Dictionary<string, object>();
            }
        }

        /// <summary>
        /// ?userId=. data.lists: the user's friends with this week's best score, highest first. The
        /// user is not listed: the game adds its own "You" row.
        /// </summary>
        public Dictionary<string, object> WeekHot(string userId)
        {
            lock (gate)
            {
                var user = FindUser(userId);
                var rows = new List<User>();
                foreach (var key in user.FriendKeys)
                {
                    User friend;
                    if (usersByUniqId.TryGetValue(key, out friend) && friend != user && !rows.Contains(friend))
                    {
                        rows.Add(friend);
                    }
                }

                int week = CurrentWeek();
                var lists = rows
                    .Select(row => new { row, score = row.ScoreWeek == week ? row.BestScore : 0 })
                    .OrderByDescending(entry => entry.score)
                    .Select(entry => new Dictionary<string, object>
                    {
                        { "userId", entry.row.Id },
                        { "userName", entry.row.Name },
                        { "profileUrl", entry.row.ProfileUrl },
                        { "score", entry.score }
                    })
                    .ToList();
                return new Dictionary<string, object> { { "lists", lists } };
            }
        }

        /// <summary>
        /// {fromUserId, toUserId, giftType, giftCount}. Stores one unclaimed gift for the receiver.
        /// </summary>
        public Dictionary<string, object> SendGift(JsonElement body)
        {
            lock (gate)
            {
                var from = FindUser(ReadString(body, "fromUserId"));
                var to = FindUser(ReadString(body, "toUserId"));
                var gift = new Gift
                {
                    Id = (nextGiftId++).ToString(CultureInfo.InvariantCulture),
                    FromUserId = from.Id,
                    ToUserId = to.Id,
                    Type = ReadInt(body, "giftType"),
                    Count = ReadInt(body, "giftCount"),
                    Time = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                };
                gifts.Add(gift);
                return new Dictionary<string, object>();
            }
        }

        /// <summary>
        /// ?userId=. data.lists: the receiver's unclaimed gifts, oldest first, with the sender's
        /// userId, userName and profileUrl.
        /// </summary>
        public Dictionary<string, object> GiftList(string userId)
        {
            lock (gate)
            {
                var user = FindUser(userId);
                var lists = gifts
                    .Where(gift => gift.ToUserId == user.Id)
                    .Select(gift => new Dictionary<string, object>
                    {
                        { "userId", gift.FromUserId },
                        { "userName", users[gift.FromUserId].Name },
                        { "profileUrl", users[gift.FromUserId].ProfileUrl },
                        { "giftId", gift.Id },
                        { "giftType", gift.Type },
                        { "giftCount", gift.Count },
                        { "time", gift.Time }
                    })
                    .ToList();
                return new Dictionary<string, object> { { "lists", lists } };
            }
        }

        /// <summary>
        /// {userId, data:[giftId, ...]}. Removes those of the listed gifts that belong to the user.
        /// </summary>
        public Dictionary<string, object> ReceiveGifts(JsonElement body)
        {
            lock (gate)
            {
                var user = FindUser(ReadString(body, "userId"));
                var giftIds = new HashSet<string>();
                foreach (var giftId in ReadArray(body, "data"))
                {
                    giftIds.Add(AsString(giftId));
                }
                gifts.RemoveAll(gift => gift.ToUserId == user.Id && giftIds.Contains(gift.Id));
                return new Dictionary<string, object>();
            }
        }

        private User FindUser(string userId)
        {
            User user;
            if (string.IsNullOrEmpty(userId) || !users.TryGetValue(userId, out user))
            {
                throw new RequestException(400, "Unknown user: " + userId);
            }
            return user;
        }

        private static string UniqKey(int authType, string uniqId)
        {
            return authType.ToString(CultureInfo.InvariantCulture) + ":" + uniqId;
        }

        private static int CurrentWeek()
        {
            var now = DateTime.UtcNow;
            return ISOWeek.GetYear(now) * 100 + ISOWeek.GetWeekOfYear(now);
        }

        private static string ReadString(JsonElement node, string name)
        {
            JsonElement value;
            if (node.ValueKind != JsonValueKind.Object || !node.TryGetProperty(name, out value))
            {
                return null;
            }
            return AsString(value);
        }

        private static string AsString(JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.String:
                    return value.GetString();
                case JsonValueKind.Number:
                    return value.GetRawText();
                default:
                    return null;
            }
        }

        private static int ReadInt(JsonElement node, string name)
        {
            int result;
            int.TryParse(ReadString(node, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
            return result;
        }

        private static IEnumerable<JsonElement> ReadArray(JsonElement node, string name)
        {
            JsonElement value;
            if (node.ValueKind != JsonValueKind.Object || !node.TryGetProperty(name, out value) || value.ValueKind != JsonValueKind.Array)
            {
                return new JsonElement[0];
            }
            return value.EnumerateArray().ToList();
        }

        private class User
        {
            public string Id;
            public string Name;
            public string ProfileUrl;
            public List<string> FriendKeys = new List<string>();
            public int ScoreWeek;
            public int BestScore;
        }

        private class Gift
        {
            public string Id;
            public string FromUserId;
            public string ToUserId;
            public int Type;
            public int Count;
            public long Time;
        }
    }
}
