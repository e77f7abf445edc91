/*
 * Status codes numbered implicitly from ueic_success at 0, so each later value equals its position
 * in the list; inserting or reordering a member shifts every value after it, changing what any
 * code comparing raw integers sees.
 */
namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public enum ueic_status_t
    {
        /// <summary>
        /// ueic_success is the only explicitly numbered member; the rest count up from it.
        /// </summary>
        ueic_success = 0,
        ueic_failed_to_init,
        ueic_uninitialized_error,

        ueic_unknown_error,
        ueic_general_error,

        /// <summary>
        /// The network group spans 5 (ueic_network_error) through 20 (ueic_parser_error).
        /// </summary>
        ueic_network_error,
        ueic_no_network_connection,
        ueic_unsupported_protocol,
        ueic_url_malformat,
        ueic_couldnt_resolve_host,
        ueic_couldnt_resolve_proxy,
        ueic_not_connected,
        ueic_couldnt_connect,
        ueic_remote_access_denied,
        ueic_network_operation_timeout,
        ueic_network_send_err,
        ueic_network_recv_err,
        ueic_http_returned_err,
        ueic_http_post_error,
        ueic_operation_aborted,
        ueic_parser_error,

        /// <summary>
        /// ueic_remotedb_query_error is 21; the online and database codes follow as 22 to 24.
        /// </summary>
        ueic_remotedb_query_error,

        ueic_onlinedb_query_error,
        ueic_unknwn_onlinedb_error,

        ueic_database_error,

        ///* XMP2 */
        ueic_xmp2_invalid_command,
        /// <summary>
        /// The XMP2 group spans 25 (ueic_xmp2_invalid_command) through 40
        /// (ueic_xmp2_general_error).
        /// </summary>
        ueic_xmp2_checksum_error,
        ueic_xmp2_invalid_address,
        ueic_xmp2_invalid_parameters,
        ueic_xmp2_memory_full,
        ueic_xmp2_invalid_slot,
        ueic_xmp2_invalid_device_type,
        ueic_xmp2_invalid_device_code,
        ueic_xmp2_invalid_key_code,
        ueic_xmp2_invalid_host_command,
        ueic_xmp2_invalid_host_checksum,
        ueic_xmp2_no_remote_ack,
        ueic_xmp2_fatal_error,
        ueic_xmp2_rs232_error,
        ueic_xmp2_no_remote_data,
        ueic_xmp2_general_error,

        ///* GENERAL ERRORS */
        ueic_data_not_found,
        /// <summary>
        /// The general group starts at 41 with ueic_data_not_found and ends at 54 with
        /// ueic_invalid_state_error.
        /// </summary>
        ueic_null_pointer_error,
        ueic_out_of_memory_error,
        ueic_io_error,
        ueic_file_not_found,
        ueic_index_out_of_bounds_error,
        ueic_invalid_argument_error,
        ueic_invalid_response_error,
        ueic_unimplemented_error,
        ueic_disabled_error,
        ueic_insufficient_permissions_error,
        ueic_config_file_error,
        ueic_config_key_not_found,
        ueic_invalid_state_error,

        /// <summary>
        /// Last member, 55.
        /// </summary>
        ueic_mutual_exclusivity_error
    }
}
