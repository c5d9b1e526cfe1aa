/*
 * Runs a one-off data migration after resources load. If the prologue contact step is below 70, it
 * deletes stored messages of character id 1 through a temporary database connection that skips the
 * integrity check and is closed afterwards.
 */
using System;
using Library;
using static VIP;

public static class cPreferenceMigration {
    public static void OnResourceLoaded() {
        if ((int)cVIPPrologue.GetContactStep() < 70) {
            Log.Info("remove `sonozaki` messages.");
            UseDatabase((DatabaseService database) => {
                database.DeleteMessageByCharId(1); // sonozaki.charId = 1
            });
        }
    }

    private static void UseDatabase(Action<DatabaseService> block) {
        DatabaseService database = new DatabaseService();
        database.SetupDB(false); // To improve the speed, **don't** check the integirity of the database.
        block(database);
        database.Close();
    }
}
