namespace GallaTor.Data.Oracle {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la recherche des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, éditez le fichier .ResX, puis relancez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class CB_Data_Oracle {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CB_Data_Oracle() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GallaTor.Data.Oracle.CB_Data_Oracle", typeof(CB_Data_Oracle).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à CreateDbCommand n&apos;est pas encore implémenté, car le xUnit Q4 nécessite un refactoring plus poussé pour la bonne implémentation de Dapper. Utilisez le .NETFramework 10.0 seulement le temps de trouver une solution viable..
        /// </summary>
        internal static string OracleDapperWorker_CreateDbCommand_NotSupportedException {
            get {
                return ResourceManager.GetString("OracleDapperWorker_CreateDbCommand_NotSupportedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La méthode n&apos;est pas implémentée..
        /// </summary>
        internal static string OracleDapperWorker_InternalCompactDatabase_NotImplementedException {
            get {
                return ResourceManager.GetString("OracleDapperWorker_InternalCompactDatabase_NotImplementedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La méthode n&apos;est pas implémentée..
        /// </summary>
        internal static string OracleDapperWorker_InternalCompactDatabaseAsync_NotImplementedException {
            get {
                return ResourceManager.GetString("OracleDapperWorker_InternalCompactDatabaseAsync_NotImplementedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ORA-{0}: Impossible d&apos;ouvrir la base de données &apos;{1}&apos; en modification. Le pool de connexions a été vidé..
        /// </summary>
        internal static string OracleDapperWorker_SqlPoolCleared_Warning {
            get {
                return ResourceManager.GetString("OracleDapperWorker_SqlPoolCleared_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ORA-{0}: Échec de l&apos;ouverture de la base de données &apos;{1}&apos; (tentative {2}/{3}). Le pool de connexions a été vidé..
        /// </summary>
        internal static string OracleDapperWorker_SqlPoolClearedWithAttempts_Warning {
            get {
                return ResourceManager.GetString("OracleDapperWorker_SqlPoolClearedWithAttempts_Warning", resourceCulture);
            }
        }
    }
}
