/*
 * Names the mysqld, mysqldump and client sections of a MySQL option file and, in MySqlDSetting,
 * settings of the mysqld section spelled as MySQL's own option names.
 */
namespace SingleFeeder
{
    public enum MyIniSection
    {
        mysqld,
        mysqldump,
        client
    }

    //mysqld
    public enum MySqlDSetting
    {
        port,
        datadir,
        max_allowed_packet,
        read_buffer_size,
        read_rnd_buffer_size,
        innodb_data_home_dir,
        innodb_data_file_path,
        innodb_log_group_home_dir,
        innodb_buffer_pool_size,
        innodb_log_file_size,
        innodb_flush_log_at_trx_commit,
        innodb_lock_wait_timeout
    }
}
