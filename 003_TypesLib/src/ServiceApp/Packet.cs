/*
 * Holds the settings of one packet: identifiers, descriptive text, table-handling flags and its
 * ordered fields. Fields given to addField go both into a BindingList, which a UI can bind to, and
 * into a name-keyed dictionary that FindPacketFieldByName reads. The two collections match only
 * while every field arrives through addField. The other members are plain accessors over the
 * private fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ServiceApp {
    public class Packet {
        #region Инициализация переменных
        private String packetID;
        private String packetName;
        private String packetType;
        private String frameIDType;
        private String packetDescription;
        /// <summary>
        /// Starts as false; the nullable marker and special type below start as null, meaning no
        /// value was set.
        /// </summary>
        private bool clearTable = false;
        private int? programMarker = null;
        private String toDoAfterThis = null;
        private int? specialPacketType = null;
        private bool singleRowTable;
        /// <summary>
        /// Read and written through InDeviceTableRowsAsOneData, not through a property of its own
        /// name.
        /// </summary>
        private bool deleteInDeviceAsSingleRowTable;
        private bool overwriteData;
        private BindingList<PacketField> packetFields;
        private String packetStringContent;
        private String startPacket;
        private String dbTablename;
        private String inpExp_dataSectionName;
        private String inpExp_Model;

        /* Объекты класса PacketField хранятся 2 считай одновременно на одни и те же объекты созданного PacketField.
         * В packetFields - для того чтобы отображать данные в DataField книге.
         * В packetFieldsDictionary - чтобы можно было обращаться к этим данным по имени.
         */
        private Dictionary<string, PacketField> packetFieldsDictionary = new Dictionary<string, PacketField>();
        private List<byte> packetByteContentList;
#endregion

    #region Конструкторы
        public Packet(String packetName) {
            this.packetName = packetName;
            packetByteContentList = new List<byte>();
            packetFields = new BindingList<PacketField>();
        }
        /// <summary>
        /// Leaves the packet name null until PacketName or setPacketName assigns it.
        /// </summary>
        public Packet()
        {
            packetByteContentList = new List<byte>();
            packetFields = new BindingList<PacketField>();
        }
    #endregion
    #region Свойства
        public String DbTablename {
            get { return dbTablename; }
            set { dbTablename = value; }
        }
        public String StartPacket {
            get { return startPacket; }
            set { startPacket = value; }
        }
        public bool SingleRowTable {
            get { return singleRowTable; }
            set { singleRowTable = value; }
        }
        public bool ClearTable{
            get { return clearTable; }
            set { clearTable = value; }
        }
        public bool InDeviceTableRowsAsOneData {
            get { return deleteInDeviceAsSingleRowTable; }
            set { deleteInDeviceAsSingleRowTable = value; }
        }
        public bool OverwriteData {
            get { return overwriteData; }
            set { overwriteData = value; }
        }
        public BindingList<PacketField> PacketFields {
            get { return packetFields; }
            // Assigning a new list leaves the name dictionary unchanged, so FindPacketFieldByName
            // still returns the earlier fields and cannot see the fields in the new list.
            set { packetFields = value; }
        }
        public String PacketDescription {
            get { return packetDescription; }
            set { packetDescription = value; }
        }
        public String PacketName {
            get { return packetName; }
            set { packetName = value; }
        }
        public String PacketID {
            get { return packetID; }
            set { packetID = value; }
        }
        public String PacketType {
            get { return packetType; }
            set { packetType = value; }
        }
        public String FrameIDType {
            get { return frameIDType; }
            set { frameIDType = value; }
        }
        public int? ProgramMarker{
            get { return programMarker; }
            set { programMarker = value; }
        }
        public String ToDoAfterThis{
            get { return toDoAfterThis; }
            set { toDoAfterThis = value; }
        }
        public int? SpecialPacketType{
            get { return specialPacketType; }
            set { specialPacketType = value; }
        }        
        public String InpExp_dataSectionName{
            get { return inpExp_dataSectionName; }
            set { inpExp_dataSectionName = value; }
        }
        public String InpExp_Model {
            get { return inpExp_Model; }
            set { inpExp_Model = value; }
        }
    #endregion
        public override string ToString() {
            // A null ID or description concatenates as an empty string, so a packet with neither
            // set prints as just a tab and a bar.
            return packetID + "\t| " + packetDescription;
        }
        /// <summary>
        /// Reads the same field as PacketID, so this method pair and the property can be used
        /// interchangeably.
        /// </summary>
        public String getPacketIdentifier() {
            return packetID;
        }
        public void setPacketIdentifier(String value) {
            packetID = value;
        }
        public String getPacketName() {
            return packetName;
        }
        public void setPacketName(String value) {
            packetName = value;
        }
        // Добавленые поля сохраняются в 2 местах - одновременно в 2 колекции в разных форматах
        // ВНИМАНИЕ! Данный метод работает отлично если все fields заполняются по этому методу. Если поле добавляется вручную иначе - нарушается его работа
        public void addField(PacketField field) {
            packetFields.Add(field);
            // Dictionary.Add throws ArgumentException when a field with this name already exists,
            // and ArgumentNullException for a null name.
            packetFieldsDictionary.Add(field.Name, field);
        }
        public PacketField FindPacketFieldByName(String name) {
            // ContainsKey throws ArgumentNullException for a null name; an unknown name returns
            // null instead of throwing, so callers must check the result.
            if (packetFieldsDictionary.ContainsKey(name)) {
                return packetFieldsDictionary[name];
            }else{
                return null;
            }
        }
    }
}
